/*
 * Holds the order amount and currency as strings, plus the sub-merchant and wallet provider;
 * mAuthOrder has no walletProvider.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSPayOrder
    {
        public string amount { get; set; }
        public string currency { get; set; }
        public MPGSOrderSubMerchant subMerchant { get; set; }
        public string walletProvider { get; set; }
    }
}
