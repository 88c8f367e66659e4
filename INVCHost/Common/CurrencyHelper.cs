using System.Globalization;
using System.Threading;

namespace INVCHost.Common
{
    /// <summary>The letter code of an ISO 4217 numeric currency code ("818": "EGP") from Resources.Currency, else the code.</summary>
    public static class CurrencyHelper
    {
        public static string Get(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return code;
            string name = global::Resources.Currency.ResourceManager.GetString(code.Trim().TrimStart('0'), Thread.CurrentThread.CurrentCulture);
            return name ?? code;
        }
    }
}
