namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// One transaction found by a search.
    /// </summary>
    public class TransactionSummary
    {
        public string id { get; set; }
        /// <summary>
        /// This is the host's text, so parse it as UTC before comparing times.
        /// </summary>
        public string submitTimeUtc { get; set; }
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public ApplicationInformation applicationInformation { get; set; }
    }
}
