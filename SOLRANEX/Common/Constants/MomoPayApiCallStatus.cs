namespace Common.Constants
{
    /// <summary>
    /// State of a call to the MoMo API kept in a call-back request (values of MomoPayCallBackStatus).
    /// </summary>
    public enum MomoPayApiCallStatus
    {
        Pending = MomoPayCallBackStatus.Pending,
        Completed = MomoPayCallBackStatus.Successful,
        /// <summary>
        /// Maps to 11, NonRecoverableErrors, not to Failed (4).
        /// </summary>
        InvalidOperation = MomoPayCallBackStatus.NonRecoverableErrors
    }
}
