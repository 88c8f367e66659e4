/*
 * Response from MPGS 3DS ACS processing. It maps the 3DSecure block, its 3DSecureId, the merchant,
 * and a response holding gatewayRecommendation. It also declares small wrappers that nest
 * htmlBodyContent under simple.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGS3DSProcessACSRes : ExternalResponseBase
    {
        [JsonProperty("3DSecure")]
        public _3DSecureProcessACS _3DSecure { get; set; }
        /// <summary>
        /// Both keys start with a digit, so each one needs JsonProperty to bind it to an
        /// underscore-prefixed property.
        /// </summary>
        [JsonProperty("3DSecureId")]
        public string _3DSecureId { get; set; }
        public string merchant { get; set; }
        public ResponseACS response { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class SimpleACS
    {
        public string htmlBodyContent { get; set; }
    }

    public class AuthenticationRedirectACS
    {
        public SimpleACS simple { get; set; }
    }

    public class ResponseACS
    {
        public string gatewayRecommendation { get; set; }
    }
}
