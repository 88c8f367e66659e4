namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// Acquirer's authorization response of an MPGS operation.
    /// </summary>
    public class MPGSResAuthorizationResponse
    {
        public string responseCode { get; set; }
        public string stan { get; set; }
        public string transactionIdentifier { get; set; }
        public string processingCode { get; set; }
        /// <summary>
        /// Date and time are separate strings, kept as received and never combined here.
        /// </summary>
        public string date { get; set; }
        public string time { get; set; }
    }
}
