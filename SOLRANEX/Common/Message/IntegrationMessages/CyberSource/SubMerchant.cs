/*
 * Sub-merchant details nested in the AggregatorInformation of a payment request; each string is
 * sent under its own lowercase name when it is not null.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// A sub-merchant of an aggregator.
    /// </summary>
    public class SubMerchant
    {
        public string id { get; set; }
        public string name { get; set; }
        public string address1 { get; set; }
        public string administrativeArea { get; set; }
        public string country { get; set; }
        public string phoneNumber { get; set; }
    }
}
