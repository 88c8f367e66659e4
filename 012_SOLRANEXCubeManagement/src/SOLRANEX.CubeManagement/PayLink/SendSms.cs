using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using PayInterface.Messages.Cube;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Sends an SMS for the merchant's terminal through the SMS gateway in use (the merchant's bank's own when it has one).
    /// </summary>
    public class SendSms : PayLinkOperationBase<SendSmsReq, SendSmsResponse>
    {
        protected override void ExecuteInternal(SendSmsReq requestParameter, SendSmsResponse responseParameter)
        {
            if (string.IsNullOrWhiteSpace(requestParameter.MobileNumber) || string.IsNullOrWhiteSpace(requestParameter.SmsMessage))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            base.SendSms(requestParameter.MobileNumber, requestParameter.SmsMessage, null, CurrCommunicationLog, requestMerchant.BankId);
            responseParameter.Success = true;
        }
    }
}
