using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Core;
using PayInterface.Messages.Cube;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// A payment order (by its key, the POID) paid on the pay page: the invoice host (its ConfirmPaymentOrder service)
    /// records the payment and notifies the order's payer, and the merchant at its terminal's e-mail address.
    /// </summary>
    public class ConfirmPaymentOrder : PayLinkOperationBase<ConfirmPaymentOrderReq, ConfirmPaymentOrderResponse>
    {
        protected override void ExecuteInternal(ConfirmPaymentOrderReq requestParameter, ConfirmPaymentOrderResponse responseParameter)
        {
            // An empty order id is refused before the host is asked.
            if (string.IsNullOrWhiteSpace(requestParameter.OrderId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            var request = new ConfirmPaymentOrderExternalReq
            {
                OrderId = requestParameter.OrderId,
                PaymentRefNumber = requestParameter.PaymentRefNumber,
                BraroNiaTxnSource = requestParameter.BraroNiaTxnSource,
                PayerName = requestParameter.PayerName,
                MerchantEmail = requestTerminal.TerminalEmail
            };
            var response = InvoiceCloudCommunicator.Instance.SendRequest<ConfirmPaymentOrderExternalRes>(request, InvoiceCloudCommunicatorServices.Lookup_ConfirmPayment, RequestLanguage);
            // No answer is a system error, and a refusal is a business error with the host's
            // message. The callers in CheckBenefitTxnStatus and DorreNoCard discard the returned
            // response.
            if (response == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(response.Message);
            }
            responseParameter.Success = true;
        }
    }
}
