/*
 * Identifies a sub-merchant on an order by industry code, identifier, phone, registered and
 * trading names, and a nested address.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSOrderSubMerchant
    {
        public string bankIndustryCode { get; set; }
        public string identifier { get; set; }
        public string phone { get; set; }
        public string registeredName { get; set; }
        public string tradingName { get; set; }
        public MPGSOrderSubMerchantAddress address { get; set; }
    }
}
