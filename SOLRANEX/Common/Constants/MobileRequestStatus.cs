namespace Common.Constants
{
    /// <summary>
    /// State of a MoMo request sent to a merchant's mobile wallet (values of MomoPayCallBackStatus).
    /// </summary>
    public enum MobileRequestStatus
    {
        /// <summary>
        /// New equals Pending (1) of MomoPayCallBackStatus.
        /// </summary>
        New = MomoPayCallBackStatus.Pending
    }
}
