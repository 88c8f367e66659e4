namespace Common.Constants
{
    /// <summary>
    /// Event type of a trace message by its severity (LogManager.LogMessage).
    /// </summary>
    public static class SeverityLevel
    {
        /// <summary>
        /// This is taken from LogEventType.Info, so it follows any change to that value.
        /// </summary>
        public const int Info = (int)LogEventType.Info;
    }
}
