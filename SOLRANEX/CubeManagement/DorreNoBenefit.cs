/*
 * Starts a Benefit gateway purchase for a pay-link order and returns the gateway's answer to the
 * pay page. The merchant's gateway must be available and the request must carry ExtraInfo, which
 * the gateway receives as its order id. The request's OrderId is passed to Send and is also added
 * as POID to the configured lightbox URL.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using Framework.Manager;
using PayInterface.Messages.Cube;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// A payment through the Benefit gateway: the gateway answers its payment page (Result), where the payer pays; the
    /// gateway then returns the payer to the order's pay link, and the pay page asks CheckBenefitTxnStatus meanwhile.
    /// </summary>
    public class DorreNoBenefit : PayLinkOperationBase<BenefitPaymentReq, DorreNoBenefitRes>
    {
        protected override void ExecuteInternal(BenefitPaymentReq requestParameter, DorreNoBenefitRes responseParameter)
        {
            var gateway = new BenefitGateway(requestMerchant);
            // A blank or whitespace ExtraInfo is refused with the same error as a missing gateway,
            // before anything is sent.
            if (!gateway.IsAvailable || string.IsNullOrWhiteSpace(requestParameter.ExtraInfo))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            // A trailing slash is trimmed from LightboxURL before "/?POID=" is added, so a
            // configured value ending in "/" does not give a double slash.
            var answer = gateway.Send(BenefitGateway.Purchase, new ExecuteTransactionReq
            {
                AmountTrxn = requestParameter.AmountTrxn,
                CurrencyCodeTrxn = requestParameter.Currency,
                OrderId = requestParameter.ExtraInfo,
                CardAcceptorIDcode = requestParameter.MerchantId,
                CardAcceptorTerminalID = requestParameter.TerminalId,
                MerchantReference = requestParameter.MerchantReference,
                ResponseUrl = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.LightboxURL).TrimEnd('/') + "/?POID=" + requestParameter.OrderId
            }, requestParameter.OrderId);
            if (answer == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            // Status and Success both depend only on whether result is present. With no result,
            // the call returns Status "0" and Success false, with the gateway's error code and
            // text, and does not throw.
            responseParameter.Status = answer.result == null ? "0" : "1";
            responseParameter.Result = answer.result;
            responseParameter.Error = answer.errorCode;
            responseParameter.ErrorText = answer.errorText;
            responseParameter.Success = answer.result != null;
        }
    }
}
