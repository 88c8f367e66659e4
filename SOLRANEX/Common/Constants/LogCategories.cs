namespace Common.Constants
{
    /// <summary>
    /// Log files a trace message goes to by its category (LogManager.LogMessage(message, category)).
    /// </summary>
    public static class LogCategories
    {
        /// <summary>
        /// The exact string is the category, so changing it changes the target file.
        /// </summary>
        public const string PINENCRYPTION = "PINENCRYPTION";
    }
}
