/*
 * Request for MPGS 3DS ACS processing. It sends apiOperation and a 3DSecure block holding only
 * paRes, and ToString produces its JSON.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGS3DSProcessACSReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        /// <summary>
        /// JsonProperty writes _3DSecure under the 3DSecure key. The underscore is needed only
        /// because a C# name cannot start with a digit.
        /// </summary>
        [JsonProperty("3DSecure")]
        public _3DSecureACS _3DSecure { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
    public class _3DSecureACS
    {
        public string paRes { get; set; }
    }
}
