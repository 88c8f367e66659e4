namespace Common.Constants
{
    /// <summary>
    /// State of a MoMo call-back request as MomoPayRefund saves it (values of MomoPayCallBackStatus).
    /// </summary>
    public enum CallBackStatus
    {
        /// <summary>
        /// Bound to MomoPayCallBackStatus.Pending, so both enums save the same number.
        /// </summary>
        Pending = MomoPayCallBackStatus.Pending
    }
}
