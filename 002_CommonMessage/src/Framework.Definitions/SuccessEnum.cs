namespace Framework.Definitions
{
    /// <summary>
    /// Result of an operation. None is the state of a response no operation completed.
    /// </summary>
    public enum SuccessEnum
    {
        None = 0,
        Success = 1,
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
        OperationSucceededPending = 3
    }
}
