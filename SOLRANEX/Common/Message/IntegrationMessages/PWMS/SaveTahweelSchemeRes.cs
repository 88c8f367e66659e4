namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// The PWMS answer to a scheme registration.
    /// </summary>
    public class SaveTahweelSchemeRes : PWMSIntegrationResponseBase
    {
    }
}
