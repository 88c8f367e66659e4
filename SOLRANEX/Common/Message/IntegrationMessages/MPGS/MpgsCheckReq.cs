/*
 * Request body for an MPGS 3DS check. It combines a 3DSecure block that holds a redirect, the
 * order, the source of funds, a session id and version, and the shared Device. ToString serializes
 * it with Newtonsoft.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGS3DSCheckSReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }

       
        /// <summary>
        /// A C# identifier cannot start with a digit, so JsonProperty maps this property to the
        /// 3DSecure key.
        /// </summary>
        [JsonProperty("3DSecure")]
        public ThreeDSecure ThreeDSecure { get; set; }
        public DSorder order { get; set; }

        /// <summary>
        /// The lowercase sourceOfFunds class is a distinct type from the SourceOfFunds used by the
        /// authentication requests.
        /// </summary>
        public sourceOfFunds sourceOfFunds { get; set; }
        public DSSession session { get; set; }
        public Device device { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class DSSession
    {
        public string id { get; set; }
        public string version { get; set; }
    }

    public class ThreeDSecure
    {
        public AuthenticationRedirect authenticationRedirect { get; set; }
    }
}
