namespace Common.Constants
{
    /// <summary>
    /// Result of a middleware step.
    /// </summary>
    public enum MwStatus
    {
        /// <summary>
        /// Starts at 1, so a default 0 is neither Success nor Fail.
        /// </summary>
        Success = 1,
        Fail = 2
    }
}
