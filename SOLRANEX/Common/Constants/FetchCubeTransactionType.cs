namespace Common.Constants
{
    /// <summary>
    /// How a terminal asks for transactions (TransactionFilter).
    /// </summary>
    public enum FetchCubeTransactionType
    {
        /// <summary>
        /// DateInterval is 0, so an unset filter means a date-interval fetch.
        /// </summary>
        DateInterval = 0,
        QRNumber = 1,
        LastTransaction = 2
    }
}
