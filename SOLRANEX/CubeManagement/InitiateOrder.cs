using System;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.Invoice;
using Common.Constants;
using Framework.Core;
using PayInterface.Messages.Cube;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// A new payment order of the merchant's terminal, made by the invoice host (its InitiateOrder service, signed over
    /// the time, terminal and merchant) with the merchant's name and pay link address and the terminal's key and
    /// channels: the order is paid by card, by wallet (Tahweel, mVisa) or by either, as the terminal takes them, once.
    /// Answers the order's id, key (POID) and pay link.
    /// </summary>
    public class InitiateOrder : PayLinkOperationBase<InitiateOrderReq, InitiateOrderResponse>
    {
        // The invoice host's payment methods (its InvoiceHostPaymentMethod)
        private const int CardOnly = 1;
        /// <summary>
        /// These codes are sent as they stand in PaymentMethod, so they must match the invoice
        /// host's values. Only these three are ever sent.
        /// </summary>
        private const int WalletsOnly = 6;
        private const int WalletsAndCard = 7;
        private const int SinglePayment = 1;

        protected override void ExecuteInternal(InitiateOrderReq requestParameter, InitiateOrderResponse responseParameter)
        {
            // A wallet counts only while the terminal has it and it is not suspended. A suspended
            // wallet is neither offered nor counted toward PaymentMethod.
            bool isTahweel = requestTerminal.IsTahweel && !requestTerminal.SuspendTahweel;
            bool ismVisa = requestTerminal.IsMVisa && !requestTerminal.SuspendmVisa;
            // For PaymentMethod, any open wallet gives WalletsAndCard (7) when the terminal also
            // takes cards, and WalletsOnly (6) when it does not. With no open wallet the value is
            // CardOnly (1), even when IsCard is false. MaxNumberOfPayment 1 lets the order be paid
            // only once.
            var request = new InitiateOrderExReq
            {
                TxnDateTime = DateTime.Now.ToString(InvoiceCloudCommunicator.TxnDateTimeFormat),
                MerchantId = requestMerchant.MerchantId,
                TerminalId = (long)requestTerminal.TerminalId,
                Amount = requestParameter.Amount,
                Currency = requestParameter.Currency,
                PayerName = requestParameter.PayerName,
                PayerAddress = requestParameter.PayerAddress,
                BillerRefNumber = requestParameter.BillerRefNumber,
                InsertionDateTime = requestParameter.InsertionDateTime,
                PreferredDate = requestParameter.PreferredDate,
                NotificationMethod = requestParameter.NotificationMethod,
                NotificationValue = requestParameter.NotificationValue,
                OrderPaymentStatus = requestParameter.OrderPaymentStatus,
                CallBackURL = requestParameter.CallbackUrl,
                IsFromQRLink = requestParameter.IsFromQRLink,
                IsCubeRequest = true,
                MerchantName = requestMerchant.MerchantName,
                MerchantPayLinkUrl = requestMerchant.MerchantPayLinkUrl,
                TerminalPublicKey = requestTerminal.WT_PublicKey,
                IsTahweel = isTahweel,
                IsmVisa = ismVisa,
                IsCard = requestTerminal.IsCard,
                PaymentMethod = isTahweel || ismVisa ? (requestTerminal.IsCard ? WalletsAndCard : WalletsOnly) : CardOnly,
                MaxNumberOfPayment = SinglePayment
            };
            // The hmac is taken from the filled request, so it must come after every field is set
            // and before sending.
            request.hmac = InvoiceCloudCommunicator.Instance.GetInitiateOrderHmac(request);

            var response = InvoiceCloudCommunicator.Instance.SendRequest<InitiateOrderExRes>(request, InvoiceCloudCommunicatorServices.InitiateOrder, RequestLanguage, false);
            // No answer at all is a connection failure, raised as a system error. An answer with
            // Success false passes the host's own message on as a business error.
            if (response == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(response.Message);
            }
            responseParameter.OrderId = (int)response.OrderId;
            responseParameter.OrderRefId = response.OrderRefId;
            responseParameter.OrderURL = response.OrderURL;
            responseParameter.ISOQR = response.ISOQR;
            responseParameter.Success = true;
        }
    }
}
