namespace Common.Constants
{
    /// <summary>
    /// Lookup transaction type ids (see TransactionTypeUtility.TransactionTypeLookupList).
    /// </summary>
    public enum TransactionTypes
    {
        /// <summary>
        /// Sale is 1 and Revenuewithdrawal is 999, the same numbers as TransactionTypeEnum's Sale
        /// and Bank_DeliveryAmountSettlement.
        /// </summary>
        Sale = 1,
        Revenuewithdrawal = 999
    }
}
