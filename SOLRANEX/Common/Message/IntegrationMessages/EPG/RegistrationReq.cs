using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG Registration request (JSON body {"Registration": {...}}).
    /// </summary>
    public class RegistrationReq : ExternalRequestBase
    {
        public EPGRegistration Registration { get; set; }

        /// <summary>
        /// Serializes this wrapper, so Registration becomes the top-level JSON key, and renaming
        /// the property changes the body.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
