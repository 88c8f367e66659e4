using System;
using System.Globalization;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Amounts are stored in minor units (piasters); a currency's decimal places give the factor.
    /// </summary>
    public static class AmountConverter
    {
        /// <summary>Minor units to the amount in currency units.</summary>
        public static decimal ConvertFromPiaster(decimal amount, int decimalFraction)
        {
            // Example: 12345 piasters with 2 decimal places gives 123.45. With 0 or fewer places
            // the factor is 1, so the amount comes back unchanged.
            return amount / Factor(decimalFraction);
        }

        /// <summary>Minor units to the amount in currency units; no amount gives 0.</summary>
        public static decimal ConvertFromPiaster(decimal? amount, int decimalFraction)
        {
            // A missing amount converts as 0, so callers can't tell it apart from a real zero.
            return ConvertFromPiaster(amount ?? 0, decimalFraction);
        }

        /// <summary>Amount in currency units to minor units (rounded to a whole number).</summary>
        public static decimal ConvertToPiaster(decimal amount, int decimalFraction)
        {
            // Half a minor unit rounds away from zero. With 2 places, 1.005 gives 101 and -1.005
            // gives -101.
            return Math.Round(amount * Factor(decimalFraction), 0, MidpointRounding.AwayFromZero);
        }

        public static decimal? ConvertToPiaster(decimal? amount, int decimalFraction)
        {
            return amount.HasValue ? ConvertToPiaster(amount.Value, decimalFraction) : (decimal?)null;
        }

        public static long ConvertToLongPiaster(decimal? amount, int decimalFraction)
        {
            // A missing amount gives 0. The explicit decimal-to-long cast throws OverflowException
            // when the rounded value is outside the long range.
            return (long)ConvertToPiaster(amount ?? 0, decimalFraction);
        }

        /// <summary>The amount as an API expects it: invariant culture, no grouping.</summary>
        public static string ToString(decimal amount)
        {
            return amount.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The amount with thousands separators and the currency's decimal places.</summary>
        public static string FormatAmount(decimal amount, int decimalFraction)
        {
            return amount.ToString("N" + Math.Max(decimalFraction, 0), CultureInfo.InvariantCulture);
        }

        /// <summary>The amount with two decimal places and no thousands separators.</summary>
        public static string FormatAmountWithoutComma(decimal amount)
        {
            return amount.ToString("F2", CultureInfo.InvariantCulture);
        }

        /// <summary>Rounds up (away from zero) to the given decimal places.</summary>
        public static decimal RoundUp(decimal amount, int decimals)
        {
            decimal factor = Factor(decimals);
            decimal scaled = amount * factor;
            // Floor for negatives and Ceiling for positives both move away from zero.
            // RoundUp(1.231, 2) gives 1.24 and RoundUp(-1.231, 2) gives -1.24.
            return (scaled < 0 ? Math.Floor(scaled) : Math.Ceiling(scaled)) / factor;
        }

        private static decimal Factor(int decimalFraction)
        {
            decimal factor = 1;
            // Zero or negative places skip the loop and leave the factor at 1.
            for (int i = 0; i < decimalFraction; i++)
                factor *= 10;
            return factor;
        }
    }
}
