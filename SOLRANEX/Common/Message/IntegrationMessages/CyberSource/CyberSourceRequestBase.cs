using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Base of the CyberSource REST requests: the JSON body sent (fields left null are not sent).
    /// </summary>
    public class CyberSourceRequestBase : ExternalRequestBase
    {
        public override string ToString()
        {
            // Ignoring nulls means an unset member is left out of the body rather than sent as
            // null.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
