namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a void of a refund.
    /// </summary>
    public class VoidRefundRes : CyberSourcePaymentRes
    {
    }
}
