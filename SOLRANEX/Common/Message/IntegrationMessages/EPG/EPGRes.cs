using Common.Constants;
using System.Net;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer as received: the operation it answers, the HTTP status and the JSON body (parsed by the adapter).
    /// </summary>
    public class EPGRes : ExternalResponseBase
    {
        /// <summary>
        /// This tells the adapter which answer type to parse Response into, since the body alone
        /// does not name it.
        /// </summary>
        public EPGConstants.TrasnactionType EPGTxnTypeId { get; set; }
        public HttpStatusCode ResponseCode { get; set; }
        /// <summary>
        /// ToString returns this raw text unchanged.
        /// </summary>
        public string Response { get; set; }

        public override string ToString()
        {
            return Response;
        }
    }
}
