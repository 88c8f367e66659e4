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
    /// The payer of a payment order (by its id) pays on delivery: the invoice host (its PayOnDelivery service) keeps the
    /// delivery's address, date and mobile number and tells the payer by SMS.
    /// </summary>
    public class PayOnDelivery : PayLinkOperationBase<PayOnDeliveryReq, PayOnDeliveryServiceResponse>
    {
        protected override void ExecuteInternal(PayOnDeliveryReq requestParameter, PayOnDeliveryServiceResponse responseParameter)
        {
            var request = new PayOnDeliveryExReq
            {
                OrderId = requestParameter.OrderId,
                NotificationValue = requestParameter.NotificationValue,
                PayerName = requestParameter.PayerName,
                PayerAddress = requestParameter.PayerAddress,
                PreferredDate = requestParameter.PreferredDate
            };
            var response = InvoiceCloudCommunicator.Instance.SendRequest<InvoiceCloudResponseBase>(request, InvoiceCloudCommunicatorServices.PayOnDelivery, RequestLanguage);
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
