namespace Common.Constants
{
    /// <summary>
    /// Names of terminal configuration parameters handled apart when a profile is built.
    /// </summary>
    public enum ConfigParametersEnum
    {
        /// <summary>
        /// Starts at 1, so an uninitialised value of 0 names no parameter.
        /// </summary>
        EMVData = 1
    }
}
