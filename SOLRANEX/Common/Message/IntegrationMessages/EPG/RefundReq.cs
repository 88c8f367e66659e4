using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG Refund request (JSON body {"Refund": {...}}).
    /// </summary>
    public class RefundReq : ExternalRequestBase
    {
        public EPGRefund Refund { get; set; }

        /// <summary>
        /// The property name Refund becomes the JSON key, so renaming it changes the body.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
