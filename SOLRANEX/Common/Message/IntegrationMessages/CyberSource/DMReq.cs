/*
 * Decision Manager request built from the same parts as a payment request, plus device data and
 * merchant-defined fields; CyberSourceRequestBase omits any part left null, including a null list.
 */
using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource Decision Manager: screen a payment for fraud.
    /// </summary>
    public class DMReq : CyberSourceRequestBase
    {
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public ProcessingInformation processingInformation { get; set; }
        public PaymentInformation paymentInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
        public DeviceInformation deviceInformation { get; set; }
        /// <summary>
        /// Each entry is a key/value pair, and the list serializes as a JSON array.
        /// </summary>
        public List<MerchantDefinedInformation> merchantDefinedInformation { get; set; }
    }
}
