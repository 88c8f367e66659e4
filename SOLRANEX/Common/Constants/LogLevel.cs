namespace Common.Constants
{
    /// <summary>
    /// Event types of the host adapters' trace messages (LogManager.LogMessage).
    /// </summary>
    public static class LogLevel
    {
        /// <summary>
        /// An int equal to LogEventType.Info (5), passed as the event type.
        /// </summary>
        public const int LOGLEVEL_INFO = (int)LogEventType.Info;
    }
}
