namespace Common.Constants
{
    /// <summary>
    /// Stages of a MoMo refund logged in MomoPayRefundTxnDetails.Stage (values of MomoPayRefundTransactionStages).
    /// </summary>
    public enum TransactionStage
    {
        /// <summary>
        /// This takes its value from MomoPayRefundTransactionStages, so the two stay equal.
        /// </summary>
        Refund = MomoPayRefundTransactionStages.REFUND
    }
}
