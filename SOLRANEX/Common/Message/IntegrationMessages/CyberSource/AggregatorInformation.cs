namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The payment aggregator and its sub-merchant.
    /// </summary>
    public class AggregatorInformation
    {
        /// <summary>
        /// Newtonsoft writes these names unchanged, so renaming a property renames its JSON key.
        /// </summary>
        public string aggregatorId { get; set; }
        public string name { get; set; }
        public SubMerchant subMerchant { get; set; }
    }
}
