namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Capture of an EPG transaction for an amount.
    /// </summary>
    public class EPGCapture : EPGCredentials
    {
        /// <summary>
        /// This is the TransactionID EPG returned in the authorization's EPGTransaction.
        /// </summary>
        public string TransactionID { get; set; }
        public string Amount { get; set; }
        public string Currency { get; set; }
    }
}
