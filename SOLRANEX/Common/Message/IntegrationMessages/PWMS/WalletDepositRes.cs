namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// The deposit done.
    /// </summary>
    public class WalletDepositRes : PWMSIntegrationResponseBase
    {
        /// <summary>
        /// If the answer omits it, it stays 0, since long is not nullable.
        /// </summary>
        public long TxnId { get; set; }
    }
}
