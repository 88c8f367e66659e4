/*
 * MPGS capture-auth response that maps only the response block, made of acquirer code, acquirer
 * message and gateway code. ToString returns its JSON.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSCaptureAuthRes : ExternalResponseBase
    {
        public authResponse response { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    /// <summary>
    /// With Newtonsoft's default settings, any other fields in the reply are ignored when
    /// deserializing into this type, because nothing here maps them.
    /// </summary>
    public class authResponse
    {
        public string acquirerCode { get; set; }
        public string acquirerMessage { get; set; }
        public string gatewayCode { get; set; }
    }
}
