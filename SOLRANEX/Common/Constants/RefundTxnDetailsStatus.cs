namespace Common.Constants
{
    /// <summary>
    /// Results of the refund of a MoMo customer (MomoPayRefundTxnDetails.Status; values of MomoPayRefundTransactionStatus where the same).
    /// </summary>
    public enum RefundTxnDetailsStatus
    {
        /// <summary>
        /// 4 is its own value, outside the 1-3 of MomoPayRefundTransactionStatus.
        /// </summary>
        SuccessfulValidation = 4,
        Completed = MomoPayRefundTransactionStatus.SUCCESS,
        Crashed = MomoPayRefundTransactionStatus.FAILURE
    }
}
