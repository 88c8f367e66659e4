using System.Configuration;

namespace PayInterface.Common
{
    public static class INVConstants
    {
        /// <summary>The currency of a light-box payment when the merchant has none (appSettings DefaultCurrency, a currency name).</summary>
        public static string DefaultCurrency => ConfigurationManager.AppSettings["DefaultCurrency"] ?? "EGP";
    }
}
