using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Common.Constants;
using PayInterface.Extentions;

namespace PayInterface.Controllers
{
    /// <summary>
    /// Base of the pay page's controllers: the page's language (the "lang" cookie, else the request's culture), the
    /// currency names in that language and the error log path.
    /// </summary>
    public class BaseContoller : Controller
    {
        private const string LangCookie = "lang";

        /// <summary>Error log of the day ({0}: yyyyMMdd), relative to the site.</summary>
        protected string LogFilePath
        {
            get { return "~/App_Data/Logs/Error_{0}.txt"; }
        }

        protected CUBELang RequestLanguage
        {
            get
            {
                return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "ar" ? CUBELang.AR : CUBELang.EN;
            }
        }

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);
            var cookie = requestContext.HttpContext.Request.Cookies[LangCookie];
            if (cookie != null && !string.IsNullOrWhiteSpace(cookie.Value))
                ApplyCulture(cookie.Value);
        }

        /// <summary>Uses the language (e.g. "en", "ar") for this request and the next ones of the payer.</summary>
        protected void SetCulture(string lang)
        {
            if (string.IsNullOrWhiteSpace(lang))
                return;
            ApplyCulture(lang);
            Response.Cookies.Add(new HttpCookie(LangCookie, lang) { HttpOnly = true });
        }

        /// <summary>The culture name of a language as the invoice cloud and merchants send it ("ar", "AR", "Arabic", "en-US").</summary>
        protected string GetINVLang(string lang)
        {
            if (string.IsNullOrWhiteSpace(lang))
                return "en";
            return lang.Trim().StartsWith("ar", StringComparison.OrdinalIgnoreCase) ? "ar" : "en";
        }

        /// <summary>The currency's name in the page's language (its code when the Cube does not know it).</summary>
        protected string GetCurrencyLang(int? currencyId)
        {
            var currency = CacheManager.CurrencyList.FirstOrDefault(c => c.Id == currencyId.GetValueOrDefault());
            if (currency == null)
                return currencyId.HasValue ? currencyId.Value.ToString() : string.Empty;
            if (RequestLanguage == CUBELang.AR && !string.IsNullOrWhiteSpace(currency.DescriptionAr))
                return currency.DescriptionAr;
            return currency.Describtion;
        }

        private static void ApplyCulture(string lang)
        {
            try
            {
                var culture = CultureInfo.GetCultureInfo(lang);
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture.Name == "ar" ? "ar-EG" : "en-US");
            }
            catch (CultureNotFoundException)
            {
            }
        }
    }
}
