namespace Common.Constants
{
    /// <summary>
    /// Outcome of handing an SMS to its gateway (SmsLog.Status).
    /// </summary>
    public enum SMSAPIStatus
    {
        /// <summary>
        /// Failed is 0, so an unset (default) SmsLog.Status reads as Failed.
        /// </summary>
        Failed = 0,
        FAILED_TO_SUBMIT = Failed,
        Success = 1,
        SUBMITTED = Success
    }
}
