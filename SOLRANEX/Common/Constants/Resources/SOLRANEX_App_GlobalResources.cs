using System.Configuration;

namespace Common.Constants.Resources
{
    /// <summary>
    /// Deployment-wide settings of the installation (appSettings of the host; EnvironmentName is one of EnvironmentName).
    /// </summary>
    public static class SOLRANEX_App_GlobalResources
    {
        public static string EnvironmentName
        {
            // Falls back to "Local", the enum member's name, when the setting is absent.
            get { return Setting("EnvironmentName", global::Common.Constants.EnvironmentName.Local.ToString()); }
        }

        /// <summary>"true" when the installation serves IXNETRO (CyberSource requests carry its merchant descriptor).</summary>
        public static string IsIXNETRO
        {
            get { return Setting("IsIXNETRO", false.ToString()); }
        }

        /// <summary>"true" when the installation serves Libya.</summary>
        public static string IsLibya
        {
            get { return Setting("IsLibya", false.ToString()); }
        }

        private static string Setting(string key, string defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            // Missing, empty or whitespace settings fall back to the default; for example, an
            // unset IsLibya reads "False" with a capital F.
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }
    }
}
