using System;

namespace Common.Message.SystemLogMessages
{
    /// <summary>
    /// A system event as written to the event log files (the SystemEventLog row holds where it is).
    /// </summary>
    public class SystemLogOuterFileData
    {
        public int ID { get; set; }

        /// <summary>
        /// Not nullable, so a time that was never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime EventDateTime { get; set; }

        public string EventData { get; set; }
    }
}
