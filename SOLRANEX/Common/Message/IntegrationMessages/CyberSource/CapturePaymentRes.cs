namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a capture.
    /// </summary>
    public class CapturePaymentRes : CyberSourcePaymentRes
    {
    }
}
