namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource payer authentication: validate the card holder's authentication result.
    /// </summary>
    public class ValidateAuthenticationReq : CyberSourceRequestBase
    {
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public PaymentInformation paymentInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
        /// <summary>
        /// This holds the challenge's outcome; with the reference, card and order above, it ties
        /// the result to this payment.
        /// </summary>
        public ConsumerAuthenticationInformation consumerAuthenticationInformation { get; set; }
    }
}
