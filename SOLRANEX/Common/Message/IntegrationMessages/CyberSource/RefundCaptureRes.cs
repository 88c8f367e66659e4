namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a refund of a capture (credit).
    /// </summary>
    public class RefundCaptureRes : CyberSourcePaymentRes
    {
    }
}
