namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: refund a captured payment.
    /// </summary>
    public class RefundCaptureReq : CyberSourceRequestBase
    {
        /// <summary>
        /// Only the reference and the order part are sent; parts left null are omitted.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
    }
}
