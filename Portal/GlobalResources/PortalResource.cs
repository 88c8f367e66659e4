using System.Configuration;
using System.Globalization;
using System.Resources;
using Common.Constants.Resources;

namespace Resources
{
    /// <summary>
    /// The portal's texts (PortalResource.resx, embedded in this assembly) and the installation's settings the screens
    /// branch on: Environment and IsLibya are the deployment's (appSettings EnvironmentName / IsLibya, as for the Cube),
    /// EnableCVV is appSettings EnableCVV (default true).
    /// </summary>
    public class PortalResource
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("Resources.PortalResource", typeof(PortalResource).Assembly);
                return resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string Environment => SOLRANEX_App_GlobalResources.EnvironmentName;

        public static string IsLibya => SOLRANEX_App_GlobalResources.IsLibya;

        public static string EnableCVV
        {
            get
            {
                var value = ConfigurationManager.AppSettings["EnableCVV"];
                return string.IsNullOrWhiteSpace(value) ? bool.TrueString : value;
            }
        }

        public static string BillingReportNameSubscriptions => GetString(nameof(BillingReportNameSubscriptions));
        public static string BillingReportNameTransactions => GetString(nameof(BillingReportNameTransactions));
        public static string MerchantID => GetString(nameof(MerchantID));
        public static string MerchantName => GetString(nameof(MerchantName));
        public static string TerminalId => GetString(nameof(TerminalId));
        public static string PoweredBy => GetString(nameof(PoweredBy));
        public static string WebSite => GetString(nameof(WebSite));
        public static string TransactionManagementSystem => GetString(nameof(TransactionManagementSystem));
        public static string TransactionReportFooter => GetString(nameof(TransactionReportFooter));

        /// <summary>The text under the key in the current (or set) culture; null when there is none.</summary>
        public static string GetString(string key)
        {
            return ResourceManager.GetString(key, Culture);
        }
    }
}
