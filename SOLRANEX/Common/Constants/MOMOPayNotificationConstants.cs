namespace Common.Constants
{
    /// <summary>
    /// Constants of the MTN notification (SMS) API reached by the MOMOPayNotification host.
    /// </summary>
    public static class MOMOPayNotificationConstants
    {
        /// <summary>Path of the version 1 notification (x-api-key, or the SMS gateway's api?action=sendmessage).</summary>
        public const string NotificationURL = "/";

        /// <summary>Path of the version 2 outbound SMS.</summary>
        public const string SMSMTURL = "/v2/messages/sms/outbound";

        /// <summary>Path of the version 3 outbound SMS.</summary>
        public const string v3_outbound = "/v3/messages/sms/outbound";

        /// <summary>Path of the OAuth client-credentials token.</summary>
        public const string GetAccessTokenURL = "/v1/oauth/access_token/accesstoken?grant_type=client_credentials";

        /// <summary>The kind of call made to the notification host.</summary>
        public enum MOMOPayNotificationType
        {
            /// <summary>
            /// SMS, SMSV2 and SMSV3 alias the versioned members; each SMS call type's number equals
            /// its MOMOPaySMSVersion (1, 2, 3), and GetAccessToken is 4.
            /// </summary>
            Notification = 1,
            SMS = Notification,
            SMSMT = 2,
            SMSV2 = SMSMT,
            SMSMTv3 = 3,
            SMSV3 = SMSMTv3,
            GetAccessToken = 4
        }

        /// <summary>Version of the notification API a host speaks (host's MomoPaySMSVersion).</summary>
        public enum MOMOPaySMSVersion
        {
            /// <summary>
            /// Each version equals the number of its SMS call type, so a version casts directly to
            /// that call.
            /// </summary>
            Version1 = 1,
            Version2 = 2,
            Version3 = 3
        }
    }
}
