using System;

namespace Framework.Core
{
    /// <summary>
    /// An exception an operation met and kept going, with the data it was working on; logged with the communication log.
    /// </summary>
    public class ExceptionDetails
    {
        /// <summary>
        /// data may stay null. Exceptions copied from an adapter's log carry only the exception.
        /// </summary>
        public ExceptionDetails(Exception exception, string data = null)
        {
            Exception = exception;
            Data = data;
        }

        public Exception Exception { get; set; }

        public string Data { get; set; }
    }
}
