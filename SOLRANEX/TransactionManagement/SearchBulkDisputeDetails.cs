/*
 * Returns the rows of one bulk dispute file found by the search, the file's master record and the
 * search's total count. For an export it also produces a CSV of those rows, whose text
 * GetExportFile builds.
 */
using System.Linq;
using System.Text;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    public class SearchBulkDisputeDetails : SearchBulkDisputeDetails<SearchBulkDisputeDetailsReq, SearchBulkDisputeDetailsRes>
    {
    }

    /// <summary>The rows of a bulk dispute file (of a merchant, of a status) with the file itself, or all of them as a CSV export.</summary>
    public class SearchBulkDisputeDetails<T, R> : TransformOperationBase<T, R>
        where T : SearchBulkDisputeDetailsReq, new()
        where R : SearchBulkDisputeDetailsRes, new()
    {
        public override string ReportFileName => "BulkDisputeRowsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BulkDisputeDetails = BulkDisputeDetailsDBHelper.SearchBulkDisputeDetails(requestParameter);
            responseParameter.BulkDisputeMaster = BulkDisputeMasterDBHelper.GetBulkDisputeMaster(requestParameter.BulkDisputeMasterId);
            // The total is read from the first row returned; an empty result gives 0.
            responseParameter.TotalCount = responseParameter.BulkDisputeDetails.Select(d => d.TotalCount).FirstOrDefault();
            if (requestParameter.IsForExport)
            {
                // The export works on the rows the search above returned.
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Row,Merchant ID,Amount,Credit,Reason,Status,Message");
            foreach (var d in responseParameter.BulkDisputeDetails)
            {
                // The merchant id uses the "0" format, so 1234 prints with no decimals. Status
                // prints as the enum name, and Message prefers the outcome of saving over that of
                // validation.
                exportFile.AppendLine(string.Join(",", d.RowNum, d.MerchantId.HasValue ? d.MerchantId.Value.ToString("0") : string.Empty, d.Amount, d.IsCredit,
                    d.Reason.UnicodeSpecialCharacters(), (GlobalEnum.BulkDisputeStatus)d.Status, (d.InsertionMessage ?? d.ValidationMessage).UnicodeSpecialCharacters()));
            }
            return exportFile;
        }
    }
}
