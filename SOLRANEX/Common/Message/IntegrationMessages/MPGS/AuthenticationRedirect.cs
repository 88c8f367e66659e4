/*
 * Plain property bags: a response URL with its page-generation mode, and an order's currency,
 * amount and sub-merchant.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class AuthenticationRedirect
    {
        public string responseUrl { get; set; }
        public string pageGenerationMode { get; set; }
    }

    public class DSorder
    {
        public string currency { get; set; }
        public string amount { get; set; }
        public MPGSOrderSubMerchant subMerchant { get; set; }
    }
}
