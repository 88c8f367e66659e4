namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// The PWMS answer to a scheme removal.
    /// </summary>
    public class DeleteTahweelSchemeRes : PWMSIntegrationResponseBase
    {
    }
}
