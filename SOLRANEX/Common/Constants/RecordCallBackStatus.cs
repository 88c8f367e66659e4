namespace Common.Constants
{
    /// <summary>
    /// State of the processing of a MoMo call-back record (values of MomoPayCallBackStatus).
    /// </summary>
    public enum RecordCallBackStatus
    {
        /// <summary>
        /// Values 5, 2 and 4 of MomoPayCallBackStatus.
        /// </summary>
        CallBackInProgress = MomoPayCallBackStatus.Processing,
        Processed = MomoPayCallBackStatus.Successful,
        Failed = MomoPayCallBackStatus.Failed
    }
}
