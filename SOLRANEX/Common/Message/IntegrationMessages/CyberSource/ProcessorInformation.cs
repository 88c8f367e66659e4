namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The processor's answer: approval code and response code.
    /// </summary>
    public class ProcessorInformation
    {
        /// <summary>
        /// Strings, so response codes keep any leading zeros.
        /// </summary>
        public string approvalCode { get; set; }
        public string responseCode { get; set; }
        public string transactionId { get; set; }
    }
}
