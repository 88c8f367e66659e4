namespace Common.Constants
{
    /// <summary>
    /// Transaction types a POS records for MoMo Pay (lookup transaction type ids).
    /// </summary>
    public enum POSTransactionType
    {
        /// <summary>
        /// Lookup transaction type id 43.
        /// </summary>
        SettlemnetAfterDelivery = 43
    }
}
