namespace Common.Constants
{
    /// <summary>
    /// State of a MoMo call-back request (MomoPayCallBackRequest.CallBackStatus); Pending and Successful share the
    /// values of MOMOPayConstants.CallBackStatusType. A request sent and waiting for its result is Pending (WaitingConfirmation)
    /// or Processing (Initiated, ReadyToRun): the transfers are saved as Processing or Initiated and checked as ReadyToRun.
    /// </summary>
    public enum MomoPayCallBackStatus
    {
        Pending = 1,
        Successful = 2,
        /// <summary>
        /// Aliases share numbers, so ToString of a shared value may return any of its names.
        /// </summary>
        Completed = Successful,
        Failed = 4,
        Failure = Failed,
        Processing = 5,
        Inprocess = Processing,
        Initiated = Processing,
        ReadyToRun = Processing,
        /// <summary>
        /// The values skip 3, 6, 7 and 10.
        /// </summary>
        RanSuccessfully = 8,
        Submitted = 9,
        WaitingConfirmation = Pending,
        NonRecoverableErrors = 11
    }
}
