namespace Framework.Definitions
{
    /// <summary>
    /// Result of an operation: Success is 0, as the portal's controllers compare it (Success == 0). None marks a
    /// response no operation completed.
    /// </summary>
    public enum SuccessEnum
    {
        /// <summary>
        /// default(SuccessEnum) is 0, which is Success, so None must be set explicitly.
        /// </summary>
        None = -1,
        Success = 0,
        /// <summary>
        /// All these aliases equal 0, so ToString of Success may print any of these names.
        /// </summary>
        Successful = Success,
        SUCCESS = Success,
        SuccessfulOperation = Success,
        OperationSucceeded = Success,
        FullSuccess = Success,
        True = Success,
        TRUE = Success,
        Yes = Success,
        OK = Success,
        Failure = 2,
        Failed = Failure,
        Fail = Failure,
        False = Failure,
        OperationFailedAndUnRecoverable = Failure,
        /// <summary>
        /// 3 is neither Success nor Failure.
        /// </summary>
        OperationSucceededPending = 3
    }
}
