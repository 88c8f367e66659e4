namespace Common.Constants
{
    /// <summary>
    /// Who started a refund (RefundTransactionDetails.RefundSource; values of TransactionRefundSourceLookup where the same).
    /// </summary>
    public enum ManualOperationSource
    {
        /// <summary>
        /// PORTAL takes the lookup's number, while OPERATION's 4 is set here alone.
        /// </summary>
        PORTAL = TransactionRefundSourceLookup.TransactionDetails,
        OPERATION = 4
    }
}
