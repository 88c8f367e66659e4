namespace Common.Constants
{
    /// <summary>
    /// Sub kind of a system event log record (SystemEventLog.EventSubType).
    /// </summary>
    public enum LogEventSubType
    {
        /// <summary>
        /// None is 0, so a record with no sub type set defaults to it.
        /// </summary>
        None = 0,
        HostCommunication = 1
    }
}
