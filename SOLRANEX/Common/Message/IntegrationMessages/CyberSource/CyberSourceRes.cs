using Common.Constants;
using System.Net;

namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer as received: the call it answers, the HTTP status and the JSON body (parsed by the adapter).
    /// </summary>
    public class CyberSourceRes : ExternalResponseBase
    {
        public CyberSourceConstants.TrasnactionType CyberSourceTxnTypeId { get; set; }
        /// <summary>
        /// The HTTP status is kept apart from the body, so a failed call's body is still there to
        /// parse.
        /// </summary>
        public HttpStatusCode ResponseCode { get; set; }
        public string Response { get; set; }

        public override string ToString()
        {
            // Returns the raw body as received; this is null when Response was never set.
            return Response;
        }
    }
}
