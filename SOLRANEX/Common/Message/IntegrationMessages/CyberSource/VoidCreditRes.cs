namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's answer to a void of a credit.
    /// </summary>
    public class VoidCreditRes : CyberSourcePaymentRes
    {
    }
}
