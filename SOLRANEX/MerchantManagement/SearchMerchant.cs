/*
 * Runs a merchant search and, for an export request, also writes the results as a CSV report.
 * SearchMerchant and SearchGridMerchant share the generic operation and so behave the same. The
 * total comes from the first returned row, and GetExportFile builds the CSV from the merchants the
 * search already put on the response.
 */
using System.Linq;
using System.Text;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>Merchant/Search: a page of the merchants the request names, or all of them as a CSV export.</summary>
    public class SearchMerchant : SearchMerchant<SearchMerchantReq, SearchMerchantRes>
    {
    }

    /// <summary>Merchant/SearchGrid: the merchant search as the portal's grid shows it.</summary>
    public class SearchGridMerchant : SearchMerchant<SearchMerchantReq, SearchMerchantRes>
    {
    }

    public class SearchMerchant<T, R> : TransformOperationBase<T, R>
        where T : SearchMerchantReq, new()
        where R : SearchMerchantRes, new()
    {
        /// <summary>
        /// Report name this operation supplies for its export.
        /// </summary>
        public override string ReportFileName => "MerchantsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Merchants = MerchantDBHelper.SearchMerchants(requestParameter);
            // The total is read from the first row; no rows gives zero.
            responseParameter.TotalCount = responseParameter.Merchants.Count > 0 ? responseParameter.Merchants.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>
        /// Writes one header line and one line per merchant. Text fields go through
        /// UnicodeSpecialCharacters, the merchant id is formatted with no decimals, and the flags
        /// and dates use their default text.
        /// </summary>
        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Merchant ID,Merchant Name,Bank,Acquirer ID,Category,Contact Person,Contact Phone,MDR Template,Active,Deleted,Create Date,Update Date");
            foreach (var m in responseParameter.Merchants)
            {
                exportFile.AppendLine(string.Join(",", m.MerchantId.ToString("0"), m.MerchantName.UnicodeSpecialCharacters(),
                    m.BankName.UnicodeSpecialCharacters(), m.AcquirerId.UnicodeSpecialCharacters(), m.CategoryCodeName.UnicodeSpecialCharacters(),
                    m.ContactPersonName.UnicodeSpecialCharacters(), m.ContactPersonPhone.UnicodeSpecialCharacters(),
                    m.TemplateName.UnicodeSpecialCharacters(), m.IsTerminalsActive, m.IsDeleted, m.CreationDate, m.LastUpdateDate));
            }
            return exportFile;
        }
    }
}
