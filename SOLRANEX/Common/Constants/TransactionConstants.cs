namespace Common.Constants
{
    /// <summary>
    /// Log category of the transaction trace messages (LogManager.LogMessage(message, category)).
    /// </summary>
    public static class TransactionConstants
    {
        /// <summary>
        /// This is the log category text; changing it moves traces to another category.
        /// </summary>
        public const string INFO = "TransactionInfo";
    }
}
