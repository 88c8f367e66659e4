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
    /// The payer's one-time code of a mobile payment: the invoice host (its CheckOTP service) checks it and, when it is
    /// the order's newest unexpired code, records the order paid by OTP; a wrong or expired code answers the host's message.
    /// </summary>
    public class CheckMobilePayOTP : PayLinkOperationBase<CheckMobilePayOTPReq, CheckMobilePayOtpResponse>
    {
        protected override void ExecuteInternal(CheckMobilePayOTPReq requestParameter, CheckMobilePayOtpResponse responseParameter)
        {
            // NotificationId goes as Id, the notification that carried the code.
            var response = InvoiceCloudCommunicator.Instance.SendRequest<InvoiceCloudResponseBase>(new CheckOTPExReq
            {
                POID = requestParameter.POID,
                MobileNumber = requestParameter.MobileNumber,
                OTP = requestParameter.OTP,
                Id = requestParameter.NotificationId
            }, InvoiceCloudCommunicatorServices.CheckOTP, RequestLanguage);
            // No answer is a system error. A refused code is a business error with the host's
            // message, so Success is set only when the host accepts the code.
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
