namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Reversal of an EPG transaction for an amount.
    /// </summary>
    public class EPGReversal : EPGCredentials
    {
        /// <summary>
        /// This is EPG's id of the authorization being reversed, from its answer.
        /// </summary>
        public string TransactionID { get; set; }
        public string Amount { get; set; }
        public string Currency { get; set; }
    }
}
