using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.RENMETECTouchPoints;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Posts a touch points request as JSON to the RENMETEC touch points host, at the host's address followed by the call
    /// (balance, initiate, redeem, reverse), and answers a SharedRes with the call (which the adapter reads the body by),
    /// the HTTP status and the body.
    /// </summary>
    public class RENMETECTouchPointsCommunicator : HttpHostsCommunicator
    {
        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            RENMETECTouchPointConstants.TrasnactionType call = Call(Message);
            // The path segment is the call's enum name in lower case, e.g. Redemption posts to
            // "/redemption".
            HttpHostResponse answer = Post(Message, BaseUrl + "/" + call.ToString().ToLowerInvariant());
            // RoutingResult is always Success and a missing HTTP status becomes 0, so callers
            // judge the outcome by ResponseCode.
            return new SharedRes<dynamic>
            {
                TrasnactionType = call,
                ResponseCode = answer.ResponseCode.GetValueOrDefault(),
                ResponseStr = answer.ResponseStr,
                RoutingResult = RoutingResult.Success
            };
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            // Additional configurations are ignored.
            return SendMessage(Message);
        }

        private static RENMETECTouchPointConstants.TrasnactionType Call(ExternalRequestBase message)
        {
            if (message is RedemptionReq) return RENMETECTouchPointConstants.TrasnactionType.Redemption;
            if (message is PaymentInitiationReq) return RENMETECTouchPointConstants.TrasnactionType.PaymentInitiation;
            if (message is PaymentReversalReq) return RENMETECTouchPointConstants.TrasnactionType.Reversal;
            // Any other request type is sent as a balance call.
            return RENMETECTouchPointConstants.TrasnactionType.Balance;
        }
    }
}
