using System.Net;

namespace Common.Message.IntegrationMessages.MOMOPayNotification
{
    /// <summary>
    /// What the notification host answered: HTTP status and body.
    /// </summary>
    public class SharedRes : ExternalResponseBase
    {
        public string ResponseStr { get; set; }

        /// <summary>
        /// Null when no status was set, distinct from every HTTP code.
        /// </summary>
        public HttpStatusCode? ResponseCode { get; set; }
    }
}
