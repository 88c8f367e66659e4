namespace Common.Constants
{
    /// <summary>
    /// Currency of a transaction the Cube stores itself, by its ISO 4217 numeric code (Transaction.CurrencyId).
    /// </summary>
    public enum TransactionCurrency : short
    {
        /// <summary>
        /// A short holds every three-digit ISO 4217 code, so EGP is 818.
        /// </summary>
        EGP = 818
    }
}
