namespace Common.Constants
{
    /// <summary>
    /// Action code the Cube answers a terminal or web-service request with.
    /// </summary>
    public enum ActionCodeEnum
    {
        Successful = 0,
        /// <summary>
        /// Aliases share a value: SucceededOrCompleted is Successful (0), FailureEn is Error (1).
        /// </summary>
        SucceededOrCompleted = Successful,
        Error = 1,
        FailureEn = Error,
        BusinessError = 2,
        DuplicateTransaction = 3
    }
}
