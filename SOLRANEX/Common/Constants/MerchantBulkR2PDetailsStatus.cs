namespace Common.Constants
{
    /// <summary>
    /// Status of one request to pay of a bulk file; numbered as BulkRefundDetailesStatusEnum.
    /// </summary>
    public enum MerchantBulkR2PDetailsStatus
    {
        /// <summary>
        /// The numbers come from BulkRefundDetailesStatusEnum, so bulk R2P and refund details share
        /// status values.
        /// </summary>
        NotValid = BulkRefundDetailesStatusEnum.NotValid,
        Sending = BulkRefundDetailesStatusEnum.Sending,
        NotSent = BulkRefundDetailesStatusEnum.NotSent,
        Sent = BulkRefundDetailesStatusEnum.Sent,
        Error = BulkRefundDetailesStatusEnum.Error
    }
}
