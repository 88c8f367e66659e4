namespace Common.Constants
{
    /// <summary>
    /// Stages of a MoMo refund logged in MomoPayRefundTxnDetails.Stage.
    /// </summary>
    public enum MomoPayRefundTransactionStages
    {
        /// <summary>
        /// Other stage enums alias these numbers, so renumbering here changes them all.
        /// </summary>
        REFUND = 1,
        EXECUTE = 2,
        CHECK_STATUS = 3,
        CALLBACK_FROM_MWS = 4
    }
}
