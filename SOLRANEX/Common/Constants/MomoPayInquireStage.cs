namespace Common.Constants
{
    /// <summary>
    /// Stages of a MoMo inquiry logged in MomoPayRefundTxnDetails.Stage.
    /// </summary>
    public enum MomoPayInquireStage
    {
        /// <summary>
        /// 13 follows the refund stages 1-4 and MobileStage 12 in the same column.
        /// </summary>
        ConsumerPayment = 13
    }
}
