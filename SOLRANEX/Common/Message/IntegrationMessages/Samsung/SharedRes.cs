using Common.Constants;
using System.Net;

namespace Common.Message.IntegrationMessages.Samsung
{
    /// <summary>
    /// Samsung Pay's answer as received: the call it answers, the HTTP status and the body.
    /// </summary>
    public class SharedRes : ExternalResponseBase
    {
        public SamsungConstants.TrasnactionType SamsungTransactionType { get; set; }
        public HttpStatusCode ResponseCode { get; set; }
        /// <summary>
        /// The raw body as text; unlike the TouchPoints SharedRes, no typed answer is parsed into
        /// this class.
        /// </summary>
        public string ResponseStr { get; set; }
    }
}
