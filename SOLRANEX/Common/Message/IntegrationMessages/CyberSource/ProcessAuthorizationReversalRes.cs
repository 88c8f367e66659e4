namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to an authorization reversal.
    /// </summary>
    public class ProcessAuthorizationReversalRes : CyberSourcePaymentRes
    {
        /// <summary>
        /// Adds processorInformation to the common answer, as ProcessPaymentRes does.
        /// </summary>
        public ProcessorInformation processorInformation { get; set; }
    }
}
