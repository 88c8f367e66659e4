/*
 * The largest CyberSource request, combining every part a payment can carry.
 * CyberSourceRequestBase.ToString serializes it with nulls ignored, so this one class serves
 * card-present, 3-D Secure and aggregator payments by setting only the parts each needs.
 */
using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: authorize (and capture) a payment.
    /// </summary>
    public class ProcessPaymentReq : CyberSourceRequestBase
    {
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public ProcessingInformation processingInformation { get; set; }
        public PaymentInformation paymentInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
        public DeviceInformation deviceInformation { get; set; }
        public MerchantInformation merchantInformation { get; set; }
        public AggregatorInformation aggregatorInformation { get; set; }
        public ConsumerAuthenticationInformation consumerAuthenticationInformation { get; set; }
        public PointOfSaleInformation pointOfSaleInformation { get; set; }
        /// <summary>
        /// Serialized as a JSON array of key/value objects; when it is null, the field is left out
        /// entirely.
        /// </summary>
        public List<MerchantDefinedInformation> merchantDefinedInformation { get; set; }
    }
}
