namespace Common.Constants
{
    /// <summary>
    /// Where a refund was started (RefundTransactionDetails.RefundSource).
    /// </summary>
    public enum TransactionRefundSourceLookup
    {
        /// <summary>
        /// The values start at 1, so the default 0 names no source.
        /// </summary>
        TransactionDetails = 1,
        BulkRefund = 2,
        ExternalApi = 3
    }
}
