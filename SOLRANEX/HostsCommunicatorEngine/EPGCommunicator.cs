using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.EPG;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Posts an EPG request as JSON to the EPG host and answers an EPGRes with the operation the request is (which the
    /// adapter reads the body by), the HTTP status and the body.
    /// </summary>
    public class EPGCommunicator : HttpHostsCommunicator
    {
        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            HttpHostResponse answer = Post(Message, BaseUrl);
            // Post throws when the host cannot be reached, so Success here only means an answer
            // came back. The host's status, whatever it is, travels in ResponseCode, and is 0 when
            // none was read.
            return new EPGRes
            {
                EPGTxnTypeId = Operation(Message),
                ResponseCode = answer.ResponseCode.GetValueOrDefault(),
                Response = answer.ResponseStr,
                RoutingResult = RoutingResult.Success
            };
        }

        /// <summary>
        /// The additional configurations are not used; the request goes out as with the plain
        /// overload.
        /// </summary>
        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            return SendMessage(Message);
        }

        /// <summary>
        /// The first matching request type wins; any other request is reported as VP.
        /// </summary>
        private static EPGConstants.TrasnactionType Operation(ExternalRequestBase message)
        {
            if (message is RegistrationReq) return EPGConstants.TrasnactionType.SL;
            if (message is FinalizationReq) return EPGConstants.TrasnactionType.FF;
            if (message is CaptureReq) return EPGConstants.TrasnactionType.CE;
            if (message is RefundReq) return EPGConstants.TrasnactionType.RF;
            if (message is ReversalReq) return EPGConstants.TrasnactionType.RV;
            if (message is QueryTransactionReq) return EPGConstants.TrasnactionType.QT;
            return EPGConstants.TrasnactionType.VP;
        }
    }
}
