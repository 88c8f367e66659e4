namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a void of a payment.
    /// </summary>
    public class VoidPaymentRes : CyberSourcePaymentRes
    {
    }
}
