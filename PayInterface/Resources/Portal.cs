using System.Configuration;

namespace PayInterface.Resources
{
    /// <summary>Settings of the deployment that change the pay page.</summary>
    public static class Portal
    {
        /// <summary>The deployment's name (appSettings Environment), e.g. IXNETRO pages show the MTN failure page.</summary>
        public static string Environment => ConfigurationManager.AppSettings["Environment"] ?? "SOLRANEX";
    }
}
