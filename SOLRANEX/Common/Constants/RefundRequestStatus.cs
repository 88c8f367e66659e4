namespace Common.Constants
{
    /// <summary>
    /// Status of a MoMoPay hold refund request (MomoPayHoldRefundRequest.Status).
    /// </summary>
    public enum RefundRequestStatus
    {
        /// <summary>
        /// Starts at 1, so zero names no status.
        /// </summary>
        Created = 1,
        OVATransferRequested = 2
    }
}
