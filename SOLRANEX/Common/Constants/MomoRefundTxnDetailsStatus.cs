namespace Common.Constants
{
    /// <summary>
    /// Results of a MoMo refund stage (values of MomoPayRefundTransactionStatus).
    /// </summary>
    public enum MomoRefundTxnDetailsStatus
    {
        PENDING = MomoPayRefundTransactionStatus.PENDING,
        SUCCESS = MomoPayRefundTransactionStatus.SUCCESS,
        /// <summary>
        /// FAIL maps to FAILURE, value 3.
        /// </summary>
        FAIL = MomoPayRefundTransactionStatus.FAILURE
    }
}
