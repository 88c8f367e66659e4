/*
 * Runs a paged host search in the database and returns the page as a JSON string with its total
 * count. For an export request it also writes the same rows to a CSV report. The search runs on a
 * worker task, and GetExportFile reads the rows that task stored in the hosts field. The task
 * calls the export step only after the rows are stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Common.Message.HostMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.HostManagement
{
    /// <summary>Host/Search: a page of the hosts of a bank, gateways or bank hosts; the page's hosts as JSON (SearchHostRes.Hosts).</summary>
    public class SearchHost : SearchHost<SearchHostReq, SearchHostRes>
    {
    }

    public class SearchHost<T, R> : TransformOperationBase<T, R>
        where T : SearchHostReq, new()
        where R : SearchHostRes, new()
    {
        /// <summary>
        /// Shared between the search task and GetExportFile; it is set only by Execute's task.
        /// </summary>
        private List<Common.DbPropertyLayer.SearchHost> hosts;

        public override string ReportFileName => "HostsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task task = Task.Run(() =>
            {
                hosts = HostsDBHelper.SearchHosts(requestParameter);
                responseParameter.Hosts = JsonConvert.SerializeObject(hosts);
                // The total comes from the first row, so an empty page gives 0.
                responseParameter.TotalCount = hosts.Count > 0 ? hosts.First().TotalCount : 0;
                if (requestParameter.IsForExport)
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
            });
            // An export is not awaited: Execute returns and sets Success while the search and the
            // file may still be running.
            if (!requestParameter.IsForExport)
                task.Wait();
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var csv = new StringBuilder();
            csv.AppendLine("Host_ID,Host_Name,Bank_Name,Message_Format,Server_IP,Server_Port,Enabled");
            foreach (var host in hosts)
                csv.AppendLine($"{host.HostId},{host.HostName.UnicodeSpecialCharacters()},{host.BankName.UnicodeSpecialCharacters()},{host.CommunicationMessageFormatName.UnicodeSpecialCharacters()},{host.ServerIP.UnicodeSpecialCharacters()},{host.ServerPort},{host.IsEnabled}");
            return csv;
        }
    }
}
