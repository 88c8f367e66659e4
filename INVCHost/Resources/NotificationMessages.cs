using System.Configuration;
using System.Globalization;
using System.Resources;

namespace Resources
{
    /// <summary>
    /// The notification templates and display names (NotificationMessages.resx, embedded in this assembly), beside
    /// ErrorMessages and Currency; EnvironmentName is the deployment's environment (appSettings).
    /// </summary>
    internal static class NotificationMessages
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Built on first use. Two threads arriving together may each build one, and the
                // last assignment wins.
                if (resourceManager == null)
                    resourceManager = new ResourceManager("Resources.NotificationMessages", typeof(NotificationMessages).Assembly);
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string EnvironmentName
        {
            // Read from appSettings on every access; null when the key is absent.
            get { return ConfigurationManager.AppSettings[global::Common.Constants.AppCofigurationsConstants.EnvironmentName]; }
        }
    }
}
