using System.Net;
using Common.Message.IntegrationMessages;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// What an HTTP host answered: status, body and the address called.
    /// </summary>
    public class HttpHostResponse : ExternalResponseBase
    {
        public HttpStatusCode? ResponseCode { get; set; }

        public string ResponseStr { get; set; }

        public string URL { get; set; }

        /// <summary>
        /// Lets the response be logged or concatenated as the host's body; it is null when no body
        /// was read.
        /// </summary>
        public override string ToString()
        {
            return ResponseStr;
        }
    }
}
