namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Refund of an EPG transaction for an amount.
    /// </summary>
    public class EPGRefund : EPGCredentials
    {
        /// <summary>
        /// This is EPG's id of the transaction being refunded, not the merchant's OrderID.
        /// </summary>
        public string TransactionID { get; set; }
        public string Amount { get; set; }
        public string Currency { get; set; }
    }
}
