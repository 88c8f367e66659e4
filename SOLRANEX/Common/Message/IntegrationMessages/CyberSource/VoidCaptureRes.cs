namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a void of a capture.
    /// </summary>
    public class VoidCaptureRes : CyberSourcePaymentRes
    {
    }
}
