namespace Common.Constants
{
    /// <summary>
    /// Status of a MoMoPay transfer made after delivery (MomoPayTransferAfterDeliveryStatus.Status).
    /// </summary>
    public enum MomoPayTransferAfterDeliveryStatusEum
    {
        Created = 1,
        Transferred = 2,
        Faild = 3,
        Completed = 4,
        /// <summary>
        /// Settled is 5 here but 4 as a hold reason.
        /// </summary>
        Settled = 5
    }
}
