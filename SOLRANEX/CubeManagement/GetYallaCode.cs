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
    /// The payment code of a payment order (by its id): the invoice host (its GetYallaCode service) gives the order one
    /// and sends it to the payer's e-mail or mobile number.
    /// </summary>
    public class GetYallaCode : PayLinkOperationBase<GetYallaCodeReq, OrderYallaCodeRespons>
    {
        protected override void ExecuteInternal(GetYallaCodeReq requestParameter, OrderYallaCodeRespons responseParameter)
        {
            // Only the order id, the notification value and the payer name go to the host.
            var request = new GetYallaCodeExReq
            {
                OrderId = requestParameter.OrderId,
                NotificationValue = requestParameter.NotificationValue,
                PayerName = requestParameter.PayerName
            };
            var response = InvoiceCloudCommunicator.Instance.SendRequest<GetYallaCodeExRes>(request, InvoiceCloudCommunicatorServices.GetYallaCode, RequestLanguage);
            // A null answer is taken as no answer from the host.
            if (response == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            // An unsuccessful answer is refused with the host's message, and no code is returned.
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(response.Message);
            }
            responseParameter.YallaCode = response.YallaCode;
            responseParameter.Success = true;
        }
    }
}
