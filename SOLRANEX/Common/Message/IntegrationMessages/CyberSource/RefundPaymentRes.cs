namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a refund of a payment.
    /// </summary>
    public class RefundPaymentRes : CyberSourcePaymentRes
    {
    }
}
