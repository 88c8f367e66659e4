namespace Portal.Areas.TerminalManagement
{
    /// <summary>The keys of the terminal configuration form the configuration screen posts (as JSON).</summary>
    public static class TerminalConstants
    {
        /// <summary>
        /// Each value equals its own name, so form key and constant match.
        /// </summary>
        public const string ConfigurationProfileId = "ConfigurationProfileId";
        public const string TerminalId = "TerminalId";
    }
}
