/*
 * Validates a support ticket, stores it through MerchantRequestsDBHelper and returns the stored
 * id. ValidateRequest requires a problem type and a severity above zero. Execute fills in the
 * creator of a new ticket and reports the id the helper gives back.
 */
using System;
using Common.Exceptions;
using Common.Message.SupportTicketMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SupportTicketManagement
{
    /// <summary>
    /// Opens a support ticket (Id 0) or changes one, as its closing does (SupportTicket/Save); a ticket names its problem
    /// type and severity. Answers the ticket's number.
    /// </summary>
    public class SaveSupportTicket : SaveSupportTicket<SaveSupportTicketReq, SaveSupportTicketRes>
    {
    }

    public class SaveSupportTicket<T, R> : TransformOperationBase<T, R>
        where T : SaveSupportTicketReq, new()
        where R : SaveSupportTicketRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            var ticket = requestParameter.MerchantRequest;
            // GetValueOrDefault turns a null id into 0, so a missing or zero RequestTypeId fails
            // the same check. A null ticket is rejected here as well.
            if (ticket == null || ticket.RequestTypeId.GetValueOrDefault() <= 0)
            {
                throw new SOLRANEXBusinessException("Choose the problem type");
            }
            if (ticket.SeverityTypeId.GetValueOrDefault() <= 0)
            {
                throw new SOLRANEXBusinessException("Choose the severity");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var ticket = requestParameter.MerchantRequest;
            // Only a new ticket (Id 0 or less) with no CreatorId gets the profile's UserId, or
            // null when there is no profile. An edit leaves CreatorId as it was sent.
            if (ticket.Id <= 0 && !ticket.CreatorId.HasValue)
            {
                ticket.CreatorId = profile == null ? (long?)null : profile.UserId;
            }
            long id = MerchantRequestsDBHelper.SaveMerchantRequest(ticket);
            if (id <= 0)
            {
                throw new DataNotFoundException("Ticket not found");
            }
            // Convert.ToInt32 throws OverflowException for an id above int.MaxValue.
            responseParameter.MerchantRequestId = Convert.ToInt32(id);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
