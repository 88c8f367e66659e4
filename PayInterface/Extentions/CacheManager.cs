/*
 * Fetches the Cube's currency list on first read and keeps it for the process's life, with a
 * double-checked lock so only one thread at a time asks the Cube. A failed or list-less answer
 * isn't kept: that reader gets a new empty list, and the next read asks again.
 */
using System.Collections.Generic;
using PayInterface.Communicators;
using PayInterface.Messages.Cube;

namespace PayInterface.Extentions
{
    /// <summary>The Cube's currencies (id, name, decimal places), fetched once from the Cube and kept.</summary>
    public static class CacheManager
    {
        private static readonly object sync = new object();
        private static List<CubeCurrency> currencyList;

        public static List<CubeCurrency> CurrencyList
        {
            get
            {
                if (currencyList != null)
                    return currencyList;
                lock (sync)
                {
                    if (currencyList == null)
                    {
                        var request = new CurrencyRequest();
                        var response = CubeCommunicator.Instance.Send<CurrencyRequest, CurrencyRespons>(request, CubeCommunicatorActions.GetCurrencyList, null);
                        if (response == null || !response.Success || response.CurrencyList == null)
                            return new List<CubeCurrency>();
                        // Every later read shares this one list instance.
                        currencyList = response.CurrencyList;
                    }
                    return currencyList;
                }
            }
        }
    }
}
