using Common.Constants;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// A call to the MTN notification (SMS) API: which kind of call.
    /// </summary>
    public class MOMOPayNotificationConfigurations : AdditionalConfigurations
    {
        public MOMOPayNotificationConstants.MOMOPayNotificationType NotificationType { get; set; }
    }
}
