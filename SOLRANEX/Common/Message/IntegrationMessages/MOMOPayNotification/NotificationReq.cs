namespace Common.Message.IntegrationMessages.MOMOPayNotification
{
    /// <summary>
    /// A version 1 notification (SMS) to a mobile number.
    /// </summary>
    public class NotificationReq : ExternalRequestBase
    {
        /// <summary>
        /// Same from, to and body as MOMOPayNotificationExternalReq, minus isFromRange.
        /// </summary>
        public string from { get; set; }
        public string to { get; set; }
        public string body { get; set; }
    }
}
