using System.Collections.Generic;

namespace Framework.Definitions.SMS
{
    /// <summary>
    /// Answer of the Smart SMS gateway: data.status is SUCCESS when the message was accepted, errors otherwise.
    /// </summary>
    public class SmartSMSGatewayResponse
    {
        /// <summary>
        /// This can be null when the answer carries only errors.
        /// </summary>
        public SmartSMSGatewayData data { get; set; }

        public List<SmartSMSGatewayError> errors { get; set; }
    }
}
