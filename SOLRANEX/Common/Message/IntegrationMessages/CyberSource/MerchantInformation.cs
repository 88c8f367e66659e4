namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The merchant as shown on the card holder's statement.
    /// </summary>
    public class MerchantInformation
    {
        public MerchantDescriptor merchantDescriptor { get; set; }
        /// <summary>
        /// A string, so any leading zeros in the category code are kept.
        /// </summary>
        public string categoryCodeDomestic { get; set; }
    }
}
