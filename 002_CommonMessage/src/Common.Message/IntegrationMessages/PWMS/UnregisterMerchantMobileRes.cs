namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// The PWMS answer to a mobile number's unregistration.
    /// </summary>
    public class UnregisterMerchantMobileRes : PWMSIntegrationResponseBase
    {
    }
}
