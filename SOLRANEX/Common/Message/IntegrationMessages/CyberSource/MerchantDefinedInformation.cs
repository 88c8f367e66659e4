namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// A merchant-defined data field (key 1..100).
    /// </summary>
    public class MerchantDefinedInformation
    {
        /// <summary>
        /// key is a string, so its number is sent as text.
        /// </summary>
        public string key { get; set; }
        public string value { get; set; }
    }
}
