namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// How CyberSource processes a payment: capture with the authorization, commerce indicator, wallet.
    /// </summary>
    public class ProcessingInformation
    {
        /// <summary>
        /// Nullable, so null omits capture from the JSON, which differs from sending false.
        /// </summary>
        public bool? capture { get; set; }
        public string commerceIndicator { get; set; }
        public string paymentSolution { get; set; }
        public AuthorizationOptions authorizationOptions { get; set; }
    }
}
