namespace Common.Constants
{
    /// <summary>
    /// Result of a Cube operation as the MWActionCode a POS receives (0 succeeded, 1 failed).
    /// </summary>
    public enum SOLRANEXResultType
    {
        /// <summary>
        /// These numbers reach the POS as MWActionCode, so renumbering changes what the terminal
        /// receives.
        /// </summary>
        Succeeded = 0,
        Failed = 1
    }
}
