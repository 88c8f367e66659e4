namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource payer authentication: set up 3-D Secure 2 (device data collection).
    /// </summary>
    public class SetupPayerAuthReq : CyberSourceRequestBase
    {
        /// <summary>
        /// The order and amount are sent later, in ValidateAuthenticationReq.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public PaymentInformation paymentInformation { get; set; }
    }
}
