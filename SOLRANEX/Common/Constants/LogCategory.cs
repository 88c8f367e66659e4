namespace Common.Constants
{
    /// <summary>
    /// Event sub type of a trace message by what it is about (LogManager.LogMessage).
    /// </summary>
    public static class LogCategory
    {
        /// <summary>
        /// An int copy of LogEventSubType.HostCommunication, for calls that take an int.
        /// </summary>
        public const int HostCommunication = (int)LogEventSubType.HostCommunication;
    }
}
