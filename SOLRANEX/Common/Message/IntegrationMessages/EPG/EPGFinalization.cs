namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Finalization of a registered payment.
    /// </summary>
    public class EPGFinalization : EPGCredentials
    {
        /// <summary>
        /// This is the TransactionID EPG returned for the Registration being finalized.
        /// </summary>
        public string TransactionID { get; set; }
    }
}
