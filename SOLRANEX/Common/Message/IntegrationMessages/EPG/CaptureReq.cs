using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG Capture request (JSON body {"Capture": {...}}).
    /// </summary>
    public class CaptureReq : ExternalRequestBase
    {
        public EPGCapture Capture { get; set; }

        /// <summary>
        /// The property name Capture becomes the JSON key, so renaming it changes the body.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
