using Common.Constants;
using Framework.Manager;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// The name of a currency (its ISO alphabetic code, "EGP") from its ISO numeric code ("818"); the code itself when unknown.
    /// </summary>
    public static class CurrencyHelper
    {
        /// <summary>
        /// A numeric ISO code is looked up in the cached currency list; language does not change
        /// the answer.
        /// </summary>
        public static string GetCurrency(string currencyCode, CUBELang language)
        {
            long id;
            // A blank or non-numeric code, such as one already alphabetic like "EGP", is answered
            // as it stands without a cache lookup.
            if (string.IsNullOrWhiteSpace(currencyCode) || !long.TryParse(currencyCode, out id))
            {
                return currencyCode;
            }

            var currency = CacheManager.Instance.CurrencyList?.FirstOrDefault(c => c.Id == id);
            // An unknown id, a cache with no list or a blank description also answers the code
            // unchanged; "999" gives "999".
            return currency != null && !string.IsNullOrWhiteSpace(currency.Describtion) ? currency.Describtion : currencyCode;
        }
    }
}
