namespace Common.Constants
{
    /// <summary>
    /// Stages of a MoMo refund logged in MomoPayRefundTxnDetails.Stage (values of MomoPayRefundTransactionStages).
    /// </summary>
    public enum MomoPayRefundTxnDetailStage
    {
        Refund = MomoPayRefundTransactionStages.REFUND,
        /// <summary>
        /// Maps to 3; EXECUTE (2) has no name here.
        /// </summary>
        CheckTransferStatus = MomoPayRefundTransactionStages.CHECK_STATUS
    }
}
