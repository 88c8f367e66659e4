using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG Finalization request (JSON body {"Finalization": {...}}).
    /// </summary>
    public class FinalizationReq : ExternalRequestBase
    {
        public EPGFinalization Finalization { get; set; }

        /// <summary>
        /// The wrapper's property name Finalization becomes the JSON key EPG reads, so renaming it
        /// changes the body.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
