namespace Common.Constants
{
    /// <summary>
    /// Results of a MoMo refund stage (MomoPayRefundTxnDetails.Status).
    /// </summary>
    public enum MomoPayRefundTransactionStatus
    {
        /// <summary>
        /// Other refund status enums alias these; RefundTxnDetailsStatus adds 4.
        /// </summary>
        PENDING = 1,
        SUCCESS = 2,
        FAILURE = 3
    }
}
