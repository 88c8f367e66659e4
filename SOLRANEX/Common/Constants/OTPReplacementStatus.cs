namespace Common.Constants
{
    /// <summary>
    /// State of the replacement of a one-time password.
    /// </summary>
    public enum OTPReplacementStatus
    {
        /// <summary>
        /// None is 0, the default of an unset value.
        /// </summary>
        None = 0,
        Replaced = 1
    }
}
