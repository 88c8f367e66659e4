using Common.Constants;
using System.Net;

namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// A TouchPoints answer as received: the call it answers, the HTTP status and the body (parsed into T by the adapter).
    /// </summary>
    public class SharedRes<T> : ExternalResponseBase
    {
        public RENMETECTouchPointConstants.TrasnactionType TrasnactionType { get; set; }
        /// <summary>
        /// The HTTP status is kept apart from any errorCode inside the body.
        /// </summary>
        public HttpStatusCode ResponseCode { get; set; }
        public string ResponseStr { get; set; }
        /// <summary>
        /// Stays the default for T until the adapter parses ResponseStr into it.
        /// </summary>
        public T Response { get; set; }
    }
}
