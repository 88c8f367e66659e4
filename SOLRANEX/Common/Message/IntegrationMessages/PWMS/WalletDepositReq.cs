namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// A deposit from one wallet (From) to another (To).
    /// </summary>
    public class WalletDepositReq : PWMSIntegrationRequestBase
    {
        public string From { get; set; }

        public string To { get; set; }

        /// <summary>
        /// Amount is a decimal, unlike the whole-cent long amounts of the PayMob messages.
        /// </summary>
        public decimal Amount { get; set; }
    }
}
