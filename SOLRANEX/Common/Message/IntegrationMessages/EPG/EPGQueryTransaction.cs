namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Query of an EPG transaction's status.
    /// </summary>
    public class EPGQueryTransaction : EPGCredentials
    {
        /// <summary>
        /// This is the id returned in EPGTransaction by an earlier EPG request.
        /// </summary>
        public string TransactionID { get; set; }
    }
}
