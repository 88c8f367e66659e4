using System;

namespace Common.Exceptions
{
    /// <summary>
    /// A system (technical) failure: invalid request, database or host error.
    /// </summary>
    public class SOLRANEXSystemException : Exception
    {
        public SOLRANEXSystemException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the original error as InnerException, so its type and stack trace are not lost.
        /// </summary>
        public SOLRANEXSystemException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
