/*
 * Balance and currency as the provider returns them, both kept as strings.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class AccountBalanceRes : SharedRes
    {
        public string availableBalance { get; set; }
        public string currency { get; set; }
    }
}
