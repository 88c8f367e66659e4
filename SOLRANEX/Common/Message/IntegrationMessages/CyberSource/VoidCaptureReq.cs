namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: void a capture.
    /// </summary>
    public class VoidCaptureReq : CyberSourceRequestBase
    {
        /// <summary>
        /// This is the merchant's reference; the capture's own transaction id is separate from it.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
    }
}
