/*
 * Builds the outgoing bank notification request from the shared request data held in
 * AdditionalData, without reading the transaction request passed in. SharedReq fields are packed
 * into the generic Amount, Data, Narration and key slots of a Body, and the transaction code goes
 * into the Header.
 */
using Common.Constants;
using Common.Message.BankMessages;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.BankNotificationManagement;
using Common.Message.IntegrationMessages.MOMOPayNotification;
using Common.Message.IntegrationMessages.CYDAREL;
using Framework.Manager;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using System;
using System.IO.Ports;

namespace SOLRANEX.Adapters
{
    public class BankNotificationmanagementAdapter : HTTPMessagesAdapter
    {
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            if (AdditionalData != null)
            {
                // The cast throws if AdditionalData holds anything other than a SharedReq.
                var sharedreqData = (SharedReq)AdditionalData;
                // Missing amounts, merchant id and terminal id fall back to "0", and Amount3 is
                // always "0". Data7 takes the first non-null of SupportTicketMessage, UserName,
                // CardHolderName and PayerName, and Data8 the first of Password, MaskCard,
                // MerchantMessage and GeneratedOTP. RefId is a fresh GUID on every call.
                return new SendBankNotificationReq()
                {
                    Body = new Body()
                    {
                        Amount1 = sharedreqData?.TransactionAmount ?? "0",
                        Amount2 = sharedreqData?.TransactionAmount ?? "0",
                        Amount3 = "0",
                        Data1 = sharedreqData?.MerchantName,
                        Data2 = sharedreqData?.MerchantId ?? "0",
                        Data3 = sharedreqData?.TerminalId ?? "0",
                        Data4 = sharedreqData?.ExternalReceiptNo,
                        Data5 = sharedreqData?.Action,
                        Data6 = sharedreqData?.TransactionId ?? sharedreqData.PayLinkUrl,
                        Data7 = sharedreqData.SupportTicketMessage ?? sharedreqData?.UserName ?? sharedreqData?.CardHolderName ?? sharedreqData?.PayerName,
                        Data8 = sharedreqData?.Password ?? sharedreqData?.MaskCard ?? sharedreqData?.MerchantMessage ?? sharedreqData?.GeneratedOTP,
                        Narration = sharedreqData?.TransactionDateTime,
                        AccessKey = sharedreqData?.AccessKey,
                        SrcAccount = sharedreqData?.SrcAccount,
                        RefId = Guid.NewGuid().ToString()
                    },
                    Header = new Header()
                    {
                        TranCode = sharedreqData?.TranCode
                    }
                };
            }
            // Without AdditionalData no request is built.
            return null;
        }
    }
}
