namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource Decision Manager's answer (status ACCEPTED: not fraud).
    /// </summary>
    public class DMRes : CyberSourcePaymentRes
    {
    }
}
