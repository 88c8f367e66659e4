/*
 * Loads one support ticket by MerchantRequestId and then the messages filed under it, and puts
 * both on the response. A missing ticket stops the operation with DataNotFoundException before any
 * message search runs. As a result, Success is set only when a ticket was found.
 */
using Common.Exceptions;
using Common.Message.SupportTicketMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SupportTicketManagement
{
    /// <summary>A support ticket with its messages, oldest first (SupportTicket/Fetch).</summary>
    public class FetchSupportTicket : FetchSupportTicket<FetchSupportTicketReq, FetchSupportTicketRes>
    {
    }

    public class FetchSupportTicket<T, R> : TransformOperationBase<T, R>
        where T : FetchSupportTicketReq, new()
        where R : FetchSupportTicketRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.MerchantRequest = MerchantRequestsDBHelper.GetMerchantRequest(requestParameter.MerchantRequestId);
            if (responseParameter.MerchantRequest == null)
            {
                throw new DataNotFoundException("Ticket not found");
            }
            // The message search is keyed by RequestId, set to the ticket's id. DisplayLength 0 is
            // passed to the helper as it stands.
            responseParameter.MerchantRequestMessages = MerchantRequestMessageDBHelper.SearchMerchantRequest(
                new SearchSupportTicketMessageReq { RequestId = requestParameter.MerchantRequestId, DisplayLength = 0 });
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
