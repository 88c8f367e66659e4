/*
 * Runs a route search on a worker task, filling one page of routes and the count of all matches;
 * for an export it also builds a CSV of the routes and returns without waiting for that work.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Common.Message.BankMessages;
using Common.Message.TransactionRouteMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.BankManagement
{
    /// <summary>Bank/SearchTransactionRoute: a page of the banks' BIN routes to their hosts, by bank, host and BIN.</summary>
    public class SearchTransactionRoute : SearchTransactionRoute<SearchTransactionRouteReq, SearchTransactionRouteRes>
    {
    }

    public class SearchTransactionRoute<T, R> : TransformOperationBase<T, R>
        where T : SearchTransactionRouteReq, new()
        where R : SearchTransactionRouteRes, new()
    {
        public override string ReportFileName => "TransactionRoutesReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task task = Task.Run(() =>
            {
                responseParameter.Routes = TransactionRouteDBHelper.SearchRoutes(requestParameter);
                // The total of all matches is read from the first row, so a page whose first route
                // has TotalCount 57 reports 57, and an empty page reports 0.
                responseParameter.TotalCount = responseParameter.Routes.Count > 0 ? responseParameter.Routes.First().TotalCount : 0;
                if (requestParameter.IsForExport)
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
            });
            // Only a screen search waits for the task; for an export the response is returned,
            // already marked successful, while the search and the file are still being made.
            if (!requestParameter.IsForExport)
                task.Wait();
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var csv = new StringBuilder();
            // The column order of this header must match the order of the values written on each
            // line below.
            csv.AppendLine("Route_ID,Bank_Name,Host_Name,Bin");
            // Reads the Routes that the search in Execute stores before it calls
            // CallGetAndSaveExportFile.
            foreach (var route in responseParameter.Routes)
                csv.AppendLine($"{route.Id},{route.BankName.UnicodeSpecialCharacters()},{route.HostName.UnicodeSpecialCharacters()},{route.Bin.UnicodeSpecialCharacters()}");
            return csv;
        }
    }
}
