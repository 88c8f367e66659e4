namespace SOLRANEX.Utilities
{
    /// <summary>
    /// State of a merchant's request to refund a MoMo Pay customer.
    /// </summary>
    public enum MomoPayRefundRequestStatus
    {
        /// <summary>
        /// Values start at 1, so a default (0) status names no member.
        /// </summary>
        Pending = 1,
        Successful = 2,
        Rejected = 3
    }
}
