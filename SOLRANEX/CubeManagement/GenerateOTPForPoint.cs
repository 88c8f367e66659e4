/*
 * Asks the merchant's touch points host to start a points payment with the given card and amounts.
 * The host's request id and approval code are returned as the one-time code's id and reference. A
 * missing host, no reply, or a reply carrying an error code ends the call with an exception.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using PayInterface.Messages.Cube;
using SOLRANEX.Utilities;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Starts a payment by touch points: the merchant's loyalty points host sends the card holder a one-time code;
    /// answers the request's id and the code's reference, with which DorreNoCard redeems the points.
    /// </summary>
    public class GenerateOTPForPoint : PayLinkOperationBase<TouchPointsCardReq, GenerateOTPForPointRes>
    {
        protected override string GetRequestForLog(TouchPointsCardReq requestParameter)
        {
            // The log keeps only the masked PAN and the amount; the expiry and the holder's name
            // are left out.
            return string.Format("{{\"PAN\":\"{0}\",\"AmountTrxn\":\"{1}\"}}", requestParameter.PAN.MaskCard(), requestParameter.AmountTrxn);
        }

        protected override void ExecuteInternal(TouchPointsCardReq requestParameter, GenerateOTPForPointRes responseParameter)
        {
            // The host is built from the loaded merchant and terminal, and IsAvailable false means
            // the merchant cannot pay by points.
            var points = new TouchPointsHost(requestMerchant, requestTerminal);
            if (!points.IsAvailable)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            // Only the card, holder, amount and tip go in, sent as an INITIAL_PAY.
            var started = points.Send(TransactionType.INITIAL_PAY, new ExecuteTransactionReq
            {
                PAN = requestParameter.PAN,
                DateExpiration = requestParameter.DateExpiration,
                CardHolderName = requestParameter.CardHolderName,
                AmountTrxn = requestParameter.AmountTrxn,
                TipAmount = requestParameter.TipAmount
            });
            if (started == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            // Any non-blank errorCode counts as a failure, and errorDesc becomes the business
            // message.
            if (!string.IsNullOrWhiteSpace(started.errorCode))
            {
                throw new SOLRANEXBusinessException(started.errorDesc);
            }
            // The host's approvalCode is returned as the OTP reference.
            responseParameter.OTPRequestId = started.requestId;
            responseParameter.OTPReferenceNumber = started.approvalCode;
            responseParameter.Success = true;
        }
    }
}
