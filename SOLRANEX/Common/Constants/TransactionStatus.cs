namespace Common.Constants
{
    /// <summary>
    /// Results of a MoMo refund stage (values of MomoPayRefundTransactionStatus).
    /// </summary>
    public enum TransactionStatus
    {
        /// <summary>
        /// Each value is taken from MomoPayRefundTransactionStatus, so stored results compare
        /// equal.
        /// </summary>
        Pending = MomoPayRefundTransactionStatus.PENDING,
        Success = MomoPayRefundTransactionStatus.SUCCESS,
        Fail = MomoPayRefundTransactionStatus.FAILURE
    }
}
