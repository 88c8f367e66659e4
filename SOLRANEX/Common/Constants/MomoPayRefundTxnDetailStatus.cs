namespace Common.Constants
{
    /// <summary>
    /// Results of a MoMo refund stage (values of MomoPayRefundTransactionStatus).
    /// </summary>
    public enum MomoPayRefundTxnDetailStatus
    {
        /// <summary>
        /// Same numbers as MomoPayRefundTransactionStatus: 1, 2 and 3.
        /// </summary>
        WaitingRefundResponse = MomoPayRefundTransactionStatus.PENDING,
        Succeeded = MomoPayRefundTransactionStatus.SUCCESS,
        Failed = MomoPayRefundTransactionStatus.FAILURE
    }
}
