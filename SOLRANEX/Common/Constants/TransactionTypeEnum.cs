namespace Common.Constants
{
    /// <summary>
    /// Transaction types by their lookup ids (the values of SOLRANEX.Utilities.TransactionTypeLookup).
    /// </summary>
    public enum TransactionTypeEnum
    {
        /// <summary>
        /// Sale, Refund and VoidSale equal TransactionType's PURCHASE, REFUND and VOID_SALE (1, 2
        /// and 3).
        /// </summary>
        Sale = 1,
        Refund = 2,
        VoidSale = 3,
        VoidRefund = 4,
        DisputeDebit = 31,
        DisputeCredit = 32,
        /// <summary>The settlement of a delivered order's amount from the OVA to the merchant (stored as 999, like the other settlements).</summary>
        Bank_DeliveryAmountSettlement = 999
    }
}
