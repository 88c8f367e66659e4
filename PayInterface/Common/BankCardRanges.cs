using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace PayInterface.Common
{
    /// <summary>Card ranges (first six digits) of the banks whose cards have extra services on the pay page.</summary>
    public static class BankCardRanges
    {
        private static readonly Lazy<List<string>> renmetecCardRanges = new Lazy<List<string>>(() => Read("RENMETECCardRanges"));

        /// <summary>RENMETEC cards that can pay with touch points (appSettings RENMETECCardRanges, comma-separated BINs).</summary>
        public static List<string> RENMETECCardRanges
        {
            get { return renmetecCardRanges.Value; }
        }

        private static List<string> Read(string key)
        {
            var value = ConfigurationManager.AppSettings[key] ?? string.Empty;
            return value.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }
    }
}
