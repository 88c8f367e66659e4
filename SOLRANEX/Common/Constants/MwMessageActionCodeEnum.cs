namespace Common.Constants
{
    /// <summary>
    /// MWActionCode of a POS response: 0 served, 1 failed with the message (MWMessage) to show.
    /// </summary>
    public enum MwMessageActionCodeEnum
    {
        Success = 0,
        /// <summary>
        /// Same numbers as MwReasonCodes: 0 for success, 1 for an error.
        /// </summary>
        ErrorMessage = 1
    }
}
