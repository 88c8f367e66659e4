using Framework.Manager;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// Currency helpers over the cached currency list (ISO numeric code = Currency.Id).
    /// </summary>
    public static class CurrencyManagement
    {
        /// <summary>Digits after the decimal point of an amount in this currency (2 when the currency is unknown).</summary>
        public static int GetDecimalFraction(int? currencyId)
        {
            if (currencyId.HasValue)
            {
                // A list not yet in the cache counts as an unknown currency and falls through to
                // the default.
                var currency = CacheManager.Instance.CurrencyList?.FirstOrDefault(c => c.Id == currencyId.Value);
                if (currency != null)
                {
                    return currency.DecimalPlace;
                }
            }

            // This default matches the initial decimalFraction that ExecuteTransaction keeps
            // before validation.
            return 2;
        }

        public static int GetDecimalFraction(string currencyCode)
        {
            int currencyId;
            // A blank or non-numeric code counts as unknown. "EGP" and null both give 2, while
            // "818" gives the cached DecimalPlace.
            return GetDecimalFraction(int.TryParse(currencyCode, out currencyId) ? currencyId : (int?)null);
        }
    }
}
