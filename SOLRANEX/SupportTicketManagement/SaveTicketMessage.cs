/*
 * Adds a message to an existing ticket. ValidateRequest rejects a null message, or one whose
 * MessageDetails is empty or whitespace. Execute checks that the ticket exists before it saves.
 */
using System;
using Common.Exceptions;
using Common.Message.SupportTicketMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SupportTicketManagement
{
    /// <summary>Adds a message to a support ticket (SupportTicket/SaveTicketMessage); the message may not be empty.</summary>
    public class SaveTicketMessage : SaveTicketMessage<SaveTicketMessageReq, SaveTicketMessageRes>
    {
    }

    public class SaveTicketMessage<T, R> : TransformOperationBase<T, R>
        where T : SaveTicketMessageReq, new()
        where R : SaveTicketMessageRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.MerchantRequestMessage == null || string.IsNullOrWhiteSpace(requestParameter.MerchantRequestMessage.MessageDetails))
            {
                throw new SOLRANEXBusinessException("The message is empty");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var message = requestParameter.MerchantRequestMessage;
            // The ticket is looked up first so that a message is never stored against a missing
            // ticket. If it is missing, DataNotFoundException stops the save.
            if (MerchantRequestsDBHelper.GetMerchantRequest(message.MerchantRequestId) == null)
            {
                throw new DataNotFoundException("Ticket not found");
            }
            // An unset MessageDate, which is DateTime's default, is stamped with the server's
            // local time. A date sent by the caller is kept.
            if (message.MessageDate == default(DateTime))
            {
                message.MessageDate = DateTime.Now;
            }
            MerchantRequestMessageDBHelper.SaveMerchantRequestMessage(message);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
