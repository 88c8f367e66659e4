/*
 * Wraps an EPGQueryTransaction so that ToString serializes it with Newtonsoft.Json under a
 * QueryTransaction key.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG QueryTransaction request (JSON body {"QueryTransaction": {...}}).
    /// </summary>
    public class QueryTransactionReq : ExternalRequestBase
    {
        public EPGQueryTransaction QueryTransaction { get; set; }

        /// <summary>
        /// Returns the whole request as JSON, which includes the EPGCredentials account fields.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
