namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// PWMS answer to the maintenance/settlement mode update.
    /// </summary>
    public class UpdateMaintenanceModeRes : PWMSIntegrationResponseBase
    {
    }
}
