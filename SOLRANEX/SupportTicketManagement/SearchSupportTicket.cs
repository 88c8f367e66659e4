/*
 * Runs the ticket search through MerchantRequestsDBHelper with the request's filters. It returns a
 * page of tickets together with the total match count. When IsForExport is set, the result is also
 * written out as CSV text built by GetExportFile.
 */
using System.Linq;
using System.Text;
using Common.Message.SupportTicketMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SupportTicketManagement
{
    /// <summary>
    /// The support tickets (SupportTicket/Search) of a bank, merchant, branch or terminal, by number, problem type,
    /// severity and opening dates, all or the open ones only, with their export.
    /// </summary>
    public class SearchSupportTicket : SearchSupportTicket<SearchSupportTicketReq, SearchSupportTicketRes>
    {
    }

    public class SearchSupportTicket<T, R> : TransformOperationBase<T, R>
        where T : SearchSupportTicketReq, new()
        where R : SearchSupportTicketRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.MerchantRequestList = MerchantRequestsDBHelper.SearchMerchantRequest(requestParameter);
            // The total is read from the first row's TotalCount. An empty page gives 0.
            responseParameter.TotalCount = responseParameter.MerchantRequestList.Count > 0 ? responseParameter.MerchantRequestList.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                // GetExportFile reads MerchantRequestList from the response, so the list must be
                // filled before the export runs.
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Ticket,Opened,Merchant,Terminal,Problem type,Severity,Closed,Closed by");
            foreach (var ticket in responseParameter.MerchantRequestList)
            {
                // Writes one row per ticket, in header order. A null IsHandled prints No, and a
                // null ClosedBy or any other null value becomes an empty field through
                // string.Join.
                file.AppendLine(string.Join(",", ticket.Id, ticket.RequestDateTime, ticket.MerchantRefId, ticket.TerminalNodeId, ticket.RequestTypeId,
                    ticket.SeverityTypeId, ticket.IsHandled == true ? "Yes" : "No", ticket.ClosedBy));
            }
            return file;
        }
    }
}
