/*
 * Searches banks and can also build a CSV export of the results. The search runs inside a task:
 * ordinary requests wait for it, while export requests return at once and let the task fill Banks,
 * TotalCount and the export file in the background.
 */
using Common.Message.BankMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SOLRANEX.BankManagement
{
    public class SearchBank : SearchBank<SearchBankReq, SearchBankRes>
    {
    }
    public class SearchBank<T, R> : TransformOperationBase<T, R> where T : SearchBankReq, new() where R : SearchBankRes, new()
    {
        /// <summary>
        /// Overrides the base report file name and the IsApplyUnicode setting for this report.
        /// </summary>
        public override string ReportFileName => "BanksReport";

        public override bool IsApplyUnicode => false;

        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task task = Task.Run(() =>
            {
                var totalCount = 0;
                responseParameter.Banks = BankDBHelper.SearchBanks(requestParameter);

                // The total is read from the first row's TotalCount, and an empty result gives 0.
                if (responseParameter.Banks.Count > 0)
                    totalCount = responseParameter.Banks.First().TotalCount;
                responseParameter.TotalCount = totalCount;
                if (requestParameter.IsForExport)
                    this.CallGetAndSaveExportFile(requestParameter, responseParameter);
            });
            // For exports, Success is set before the task finishes, so the response fields may
            // still be empty when Execute returns.
            if (!requestParameter.IsForExport)
                task.Wait();
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            var isit = responseParameter.Banks.Select(b => new
            {
                Bank_Code = b.Code.UnicodeSpecialCharacters(),
                bank_Name = b.Name.UnicodeSpecialCharacters(),
                Active = b.IsActive,
                Insertion_Date = b.InsertionDate.ToString(),
                Update_Date = b.UpdateDate.ToString()
            });
            exportFile.AppendLine("Bank Short Name,Bank Name,Active,Create Date,Update Date");
            // Rows are written only when there are banks, so otherwise the file holds just the
            // header. Code and name pass through UnicodeSpecialCharacters, and all values are
            // joined with plain commas.
            if (isit.Any() && isit.ToList().Count > 0)
            {
                foreach (var item in isit)
                {

                    exportFile.AppendLine($@"{item.Bank_Code},{item.bank_Name},{item.Active},{item.Insertion_Date},{item.Update_Date}");

                }

            }
            return exportFile;
        }
    }
}
