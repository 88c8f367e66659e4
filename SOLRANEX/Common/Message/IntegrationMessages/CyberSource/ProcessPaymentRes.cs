namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a payment.
    /// </summary>
    public class ProcessPaymentRes : CyberSourcePaymentRes
    {
        /// <summary>
        /// Stays null unless set; check it before reading approvalCode.
        /// </summary>
        public ProcessorInformation processorInformation { get; set; }
    }
}
