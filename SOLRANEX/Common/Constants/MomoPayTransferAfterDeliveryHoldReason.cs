namespace Common.Constants
{
    /// <summary>
    /// Why a transfer after delivery is held (MomoPayTransferAfterDeliveryStatus.HoldReason).
    /// </summary>
    public enum MomoPayTransferAfterDeliveryHoldReason
    {
        Refund = 1,
        ReqStatusTimeOut = 2,
        R2POVAResponse = 3,
        /// <summary>
        /// Settled is 4 here but 5 in the transfer status enum.
        /// </summary>
        Settled = 4
    }
}
