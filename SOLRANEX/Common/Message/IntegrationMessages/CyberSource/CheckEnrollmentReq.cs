namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource payer authentication: check whether the card is enrolled in 3-D Secure.
    /// </summary>
    public class CheckEnrollmentReq : CyberSourceRequestBase
    {
        /// <summary>
        /// Parts left null are omitted from the JSON, so a call sends only the ones it fills.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public PaymentInformation paymentInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
        public ConsumerAuthenticationInformation consumerAuthenticationInformation { get; set; }
        public MerchantDescriptor merchantDescriptor { get; set; }
    }
}
