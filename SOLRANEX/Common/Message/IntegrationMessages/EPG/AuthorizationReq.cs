using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG Authorization request (JSON body {"Authorization": {...}}).
    /// </summary>
    public class AuthorizationReq : ExternalRequestBase
    {
        public EPGAuthorization Authorization { get; set; }

        /// <summary>
        /// The whole request is serialized, so the property name Authorization becomes the
        /// top-level JSON key, and renaming it changes the body.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
