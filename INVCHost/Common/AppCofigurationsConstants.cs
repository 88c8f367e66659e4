/*
 * Holds setting names only; each value is the key looked up in the configuration, so changing a
 * string breaks its lookup unless the setting is renamed too.
 */
namespace Common.Constants
{
    /// <summary>Names of the invoice host's settings (appSettings of its Web.config, read by SysConfigurationManager).</summary>
    public static class AppCofigurationsConstants
    {
        public const string EnvironmentName = "EnvironmentName";
        public const string GarvirelNotifyUserName = "GarvirelNotifyUserName";
        public const string GarvirelNotifyBankCode = "GarvirelNotifyBankCode";
        /// <summary>
        /// Settings of the SMS sending account and service: account, password, sender name, secret
        /// key, URL and message template.
        /// </summary>
        public const string VodafoneSMSAccountId = "VodafoneSMSAccountId";
        public const string VodafoneSMSPassword = "VodafoneSMSPassword";
        public const string VodafoneSMSSenderName = "VodafoneSMSSenderName";
        public const string VodafoneSecretKey = "VodafoneSecretKey";
        public const string VodafoneServiceUrl = "VodafoneServiceUrl";
        public const string VodafoneMessaageTemplate = "VodafoneMessaageTemplate";
    }
}
