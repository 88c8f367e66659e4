namespace Common.Constants
{
    /// <summary>
    /// Type (Refund) and states (Pending, Success, Failure) of a MoMo refund call-back request (values of MomoPayCallBackType / MomoPayCallBackStatus).
    /// </summary>
    public enum MomoPayCallBackRequestType
    {
        Pending = MomoPayCallBackStatus.Pending,
        /// <summary>
        /// Refund and Success are both 2, so this enum cannot tell them apart.
        /// </summary>
        Refund = MomoPayCallBackType.Refund,
        Success = MomoPayCallBackStatus.Successful,
        Failure = MomoPayCallBackStatus.Failed
    }
}
