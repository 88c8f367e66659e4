namespace Common.Constants
{
    /// <summary>
    /// Response codes of the terminal sign-in and heart beat: 02 the terminal may not work, 05 the terminal is not registered.
    /// </summary>
    public static class TerminalResCodes
    {
        /// <summary>
        /// Both codes are two-digit strings, so compare them as text, leading zero included.
        /// </summary>
        public const string RC02 = "02";
        public const string RC05 = "05";
    }
}
