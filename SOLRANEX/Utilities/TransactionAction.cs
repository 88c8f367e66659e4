namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Direction of a transaction on the merchant balance.
    /// </summary>
    public enum TransactionAction
    {
        CR = 1,
        DR = 2,
        /// <summary>
        /// The aliases share their numbers, so Credit equals CR and Debit equals DR. ToString of
        /// either may return either name.
        /// </summary>
        Credit = CR,
        Debit = DR
    }
}
