using System;

namespace Common.Exceptions
{
    /// <summary>
    /// A business rule refused the request; its message is shown to the caller.
    /// </summary>
    public class SOLRANEXBusinessException : Exception
    {
        /// <summary>
        /// Through this constructor IsLogged keeps its default, false, so the refusal is not
        /// written to the exception log.
        /// </summary>
        public SOLRANEXBusinessException(string message) : base(message)
        {
        }

        /// <param name="isLogged">the refusal is also written to the exception log</param>
        public SOLRANEXBusinessException(string message, bool isLogged) : base(message)
        {
            IsLogged = isLogged;
        }

        /// <summary>Whether the refusal is also written to the exception log.</summary>
        public bool IsLogged { get; private set; }
    }
}
