namespace Common.Constants
{
    /// <summary>
    /// Types of terminal configuration parameters (the Type of a parameter template).
    /// </summary>
    public enum ConfigParameterTypeEnum
    {
        /// <summary>
        /// Starts at 1, so an unset Type of 0 matches no member.
        /// </summary>
        MultiString = 1
    }
}
