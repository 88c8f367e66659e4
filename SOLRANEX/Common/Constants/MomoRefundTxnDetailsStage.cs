namespace Common.Constants
{
    /// <summary>
    /// Stages of a MoMo refund logged in MomoPayRefundTxnDetails.Stage (values of MomoPayRefundTransactionStages).
    /// </summary>
    public enum MomoRefundTxnDetailsStage
    {
        /// <summary>
        /// Value 4, the highest refund stage.
        /// </summary>
        CALLBACK_FROM_MWS = MomoPayRefundTransactionStages.CALLBACK_FROM_MWS
    }
}
