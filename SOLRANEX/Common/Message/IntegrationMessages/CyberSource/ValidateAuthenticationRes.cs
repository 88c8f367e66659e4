namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a payer-authentication call or a transaction search (_embedded).
    /// </summary>
    public class ValidateAuthenticationRes : CyberSourcePaymentRes
    {
        public ConsumerAuthenticationInformation consumerAuthenticationInformation { get; set; }
        /// <summary>
        /// A transaction search fills this; expect null after an authentication call.
        /// </summary>
        public Embedded _embedded { get; set; }
    }
}
