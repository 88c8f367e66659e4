namespace Common.Constants
{
    /// <summary>
    /// Kind of a system event log record (SystemEventLog.EventType). Clock-in/out and timestamp-unit events are
    /// written to their log files only; the others also get a SystemEventLog row.
    /// </summary>
    public enum LogEventType
    {
        /// <summary>
        /// The values are sparse (0, 1, 3, 5, 16, 18, 19) and must match stored EventType numbers.
        /// </summary>
        General = 0,
        ClockedIn = 1,
        ClockedOut = 3,
        Info = 5,
        TimestampUnitTimeIn = 16,
        TimestampUnitTimeOut = 18,
        HostCommunication = 19
    }
}
