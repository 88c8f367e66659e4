namespace Common.Constants
{
    /// <summary>
    /// State of a MoMo call-back request (MomoPayCallBackRequest.CallBackStatus); Pending and Successful share the
    /// values of MOMOPayConstants.CallBackStatusType.
    /// </summary>
    public enum MomoPayCallBackStatus
    {
        Pending = 1,
        Successful = 2,
        Completed = Successful,
        Failed = 4,
        Failure = Failed,
        Processing = 5,
        Inprocess = Processing,
        Initiated = 6,
        ReadyToRun = 7,
        RanSuccessfully = 8,
        Submitted = 9,
        WaitingConfirmation = 10,
        NonRecoverableErrors = 11
    }
}
