using Common.Constants.Resources;

namespace Portal.Base
{
    /// <summary>The deployment settings the portal reads from its configuration (appSettings).</summary>
    public static class WebConfigKeys
    {
        /// <summary>The environment the portal runs in (appSettings EnvironmentName), compared with EnvironmentName names.</summary>
        public static string Environment => SOLRANEX_App_GlobalResources.EnvironmentName;
    }
}
