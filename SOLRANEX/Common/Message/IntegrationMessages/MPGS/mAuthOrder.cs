/*
 * Holds the order amount, currency and sub-merchant; MPGSPayOrder has the same fields plus
 * walletProvider.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class mAuthOrder
    {
        public string amount { get; set; }
        public string currency { get; set; }
        public MPGSOrderSubMerchant subMerchant { get; set; }
    }
}
