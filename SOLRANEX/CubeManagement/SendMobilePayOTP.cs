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
    /// A mobile payment of a payment order: the invoice host (its SendOTP service) sends the payer's mobile number a
    /// one-time code; answers the code's id, which CheckMobilePayOTP checks.
    /// </summary>
    public class SendMobilePayOTP : PayLinkOperationBase<SendMobilePayOTPReq, SendMobilePayOtpResponse>
    {
        /// <summary>
        /// The summary above already says what this call is for. The lines below record how its
        /// outcomes are reported.
        /// </summary>
        protected override void ExecuteInternal(SendMobilePayOTPReq requestParameter, SendMobilePayOtpResponse responseParameter)
        {
            var response = InvoiceCloudCommunicator.Instance.SendRequest<SendOTPExRes>(new SendOTPExReq
            {
                POID = requestParameter.POID,
                MobileNumber = requestParameter.MobileNumber,
                MerchantName = requestParameter.MerchantName,
                Currency = requestParameter.Currency,
                Amount = requestParameter.Amount
            }, InvoiceCloudCommunicatorServices.SendOTP, RequestLanguage);
            // A null answer means the host could not be reached. That becomes a system error,
            // while a refusal by the host passes the host's own message back as a business error.
            if (response == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(response.Message);
            }
            responseParameter.NotificationId = response.Id;
            // Success is set only after the host accepted the request; every other outcome has
            // already thrown.
            responseParameter.Success = true;
        }
    }
}
