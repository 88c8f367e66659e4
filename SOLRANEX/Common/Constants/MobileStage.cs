namespace Common.Constants
{
    /// <summary>
    /// Stages logged for a MoMo request to a merchant's mobile wallet (MomoPayRefundTxnDetails.Stage).
    /// </summary>
    public enum MobileStage
    {
        /// <summary>
        /// Same Stage column as MomoPayInquireStage (13) and the refund stages (1-4).
        /// </summary>
        LogMomoPayMerchantToOVAUpdateTxnStatusAndDetails = 12
    }
}
