using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG Reversal request (JSON body {"Reversal": {...}}).
    /// </summary>
    public class ReversalReq : ExternalRequestBase
    {
        public EPGReversal Reversal { get; set; }

        /// <summary>
        /// The property name Reversal becomes the JSON key, so renaming it changes the body.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
