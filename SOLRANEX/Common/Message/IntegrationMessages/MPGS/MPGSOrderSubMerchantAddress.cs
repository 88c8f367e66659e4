/*
 * Holds the sub-merchant's city, company, country and street as strings, with no validation or
 * formatting.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSOrderSubMerchantAddress
    {
        public string city { get; set; }
        public string company { get; set; }
        public string country { get; set; }
        public string street { get; set; }
    }
}
