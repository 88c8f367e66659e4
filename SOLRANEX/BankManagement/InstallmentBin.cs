/*
 * Searches installment bin rows through the database helper and, when asked, turns them into CSV
 * text for export. Execute runs the search on a thread-pool task. That task fills the response
 * rows and TotalCount, and for export requests it passes the request and response to
 * CallGetAndSaveExportFile. GetExportFile reads the rows already stored on the response, so the
 * search must have filled them first.
 */
using System.Linq;
using SOLRANEX.Utilities;

namespace SOLRANEX.BankManagement
{
    /// <summary>
    /// SOLRANEX operation to Search Installment Bins with pagination and advanced criteria.
    /// </summary>
    public class SearchInstallmentBin : SearchInstallmentBin<Common.Message.InstallmentBinMessages.SearchInstallmentBinReq, Common.Message.InstallmentBinMessages.SearchInstallmentBinRes>
    {
    }
    /// <summary>
    /// SearchInstallmentBin operation accepts request message type(<typeparamref name="T"/>) as Common.Message.InstallmentBinMessages.SearchInstallmentBinReq  and response message type(<typeparamref name="R"/>) as Common.Message.InstallmentBinMessages.SearchInstallmentBinRes. Search Installment Bins with pagination and advanced criteria.
    /// </summary>
    public class SearchInstallmentBin<T, R> : Framework.Core.TransformOperationBase<T, R>
        where T : Common.Message.InstallmentBinMessages.SearchInstallmentBinReq, new()
        where R : Common.Message.InstallmentBinMessages.SearchInstallmentBinRes, new()
    {
        /// <summary>
        /// To The Report File Name
        /// </summary>
        public override System.String ReportFileName { get { return "InstallmentBinReport"; } }

        /// <summary>
        /// Primary place to execute operation processing logic.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The search runs on a task; whether Execute waits for it depends on IsForExport
            // below.
            System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
            {
                System.Int32 totalCount = 0;

                responseParameter.InstallmentBin = SOLRANEX.DBHelper.InstallmentBinDBHelper.SearchInstallmentBins(requestParameter);
                // The total comes from the first row's TotalCount field, so an empty result leaves
                // it at 0. For example, a page of 20 rows whose first row carries 135 gives a
                // TotalCount of 135.
                if (responseParameter.InstallmentBin.Count > 0)
                {
                    totalCount = responseParameter.InstallmentBin.First().TotalCount;
                }
                responseParameter.TotalCount = totalCount;

                if (requestParameter.IsForExport)
                {
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
                }

                return;
            });

            // Only non-export requests wait. For exports, Execute returns and sets Success while
            // the search and export may still be running.
            if (!requestParameter.IsForExport)
            {
                task.Wait();
            }

            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
        }

        /// <summary>
        /// To Get the ExportFile in Byte[]
        /// </summary>
        public override System.Text.StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            // The query is deferred, so it reads InstallmentBin each time it is enumerated. The
            // text columns pass through UnicodeSpecialCharacters before being joined with commas.
            System.Collections.Generic.IEnumerable<(System.Int64 Route_ID, System.String Bank_Code, System.String bank_Name, System.String Bin)> dto = from b in responseParameter.InstallmentBin
                                                                                                                                                       select (
                                                                                                                                                         Route_ID: b.Id,
                                                                                                                                                         Bank_Code: b.BankCode.UnicodeSpecialCharacters(),
                                                                                                                                                         bank_Name: b.BankName.UnicodeSpecialCharacters(),
                                                                                                                                                         Bin: b.Bin.UnicodeSpecialCharacters());
            System.Text.StringBuilder csvData = new System.Text.StringBuilder();
            // The header is always written. With no rows only this line is returned, and three
            // rows give four lines.
            csvData.AppendLine("Route_ID,Bank_Code,bank_Name,Bin");
            if (dto.Any() && dto.ToList().Count > 0)
            {
                foreach (var item in dto)
                {
                    // Each row becomes one line in the same column order as the header.
                    csvData.AppendLine($"{item.Route_ID},{item.Bank_Code},{item.bank_Name},{item.Bin}");
                }
            }

            return csvData;
        }

    }
}
