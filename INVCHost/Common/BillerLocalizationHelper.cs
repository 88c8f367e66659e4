using System.Linq;
using DAL;

namespace INVCHost.Common
{
    /// <summary>
    /// A biller's own texts (labels, receipt and SMS patterns) from the BillerLocalizations table: the tenant's text
    /// for the key in the language, else the text shared by all tenants (TenantId null), else the key.
    /// </summary>
    public static class BillerLocalizationHelper
    {
        public static string GetLocalText(string key, int? tenantId, string lang, InvoiceCloudEntities dbContext)
        {
            string language = NormalizeLanguage(lang);
            var texts = dbContext.BillerLocalizations.Where(l => l.Key == key && l.Language == language
                                                                 && (l.TenantId == tenantId || l.TenantId == null));
            var text = texts.OrderByDescending(l => l.TenantId.HasValue).Select(l => l.Value).FirstOrDefault();
            return text ?? key;
        }

        /// <summary>"Ar"/"Arabic"/"ar-EG" give "ar"; anything else "en".</summary>
        private static string NormalizeLanguage(string lang)
        {
            return !string.IsNullOrWhiteSpace(lang) && lang.Trim().ToLowerInvariant().StartsWith("ar") ? "ar" : "en";
        }
    }
}
