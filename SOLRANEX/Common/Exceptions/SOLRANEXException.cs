using System;

namespace Common.Exceptions
{
    /// <summary>
    /// A failure of the platform that is neither a business refusal nor a request error.
    /// </summary>
    public class SOLRANEXException : Exception
    {
        /// <summary>
        /// Only a message constructor exists, so no inner exception is kept.
        /// </summary>
        public SOLRANEXException(string message) : base(message)
        {
        }
    }
}
