using System;

namespace Common.Message.CommnuicationLogMessages
{
    /// <summary>
    /// One logged exception as written to the exception log files (the ExceptionLog row holds where it is).
    /// </summary>
    public class ExceptionLogOuterFileData
    {
        public long Id { get; set; }

        /// <summary>
        /// Unlike the other fields this is a DateTime, and it holds DateTime.MinValue when not set.
        /// </summary>
        public DateTime ExceptionDateTime { get; set; }

        public string Message { get; set; }

        public string Source { get; set; }

        public string StackTrace { get; set; }

        public string ExceptionType { get; set; }

        /// <summary>
        /// Held as text, not as an Exception object.
        /// </summary>
        public string InnerException { get; set; }
    }
}
