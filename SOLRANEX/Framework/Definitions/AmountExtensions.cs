namespace Framework.Definitions
{
    /// <summary>
    /// Amounts in minor units (piasters) as amounts in currency units, in the form the portal writes them
    /// (amount.ConvertFromPiaster(decimalFraction)); see SOLRANEX.Utilities.AmountConverter.
    /// </summary>
    public static class AmountExtensions
    {
        public static decimal ConvertFromPiaster(this decimal amount, int decimalFraction)
        {
            return SOLRANEX.Utilities.AmountConverter.ConvertFromPiaster(amount, decimalFraction);
        }

        /// <summary>
        /// The nullable overload lets callers convert nullable amounts without a cast.
        /// </summary>
        public static decimal ConvertFromPiaster(this decimal? amount, int decimalFraction)
        {
            return SOLRANEX.Utilities.AmountConverter.ConvertFromPiaster(amount, decimalFraction);
        }
    }
}
