namespace Common.Constants
{
    /// <summary>
    /// Why a transfer after delivery is held (values of MomoPayTransferAfterDeliveryHoldReason).
    /// </summary>
    public enum MomoPayTransferAfterDeliveryStatusReasonEum
    {
        /// <summary>
        /// Value 3, the hold reason R2POVAResponse.
        /// </summary>
        R2POVAResponse = MomoPayTransferAfterDeliveryHoldReason.R2POVAResponse
    }
}
