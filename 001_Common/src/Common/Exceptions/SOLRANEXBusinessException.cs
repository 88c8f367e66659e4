using System;

namespace Common.Exceptions
{
    /// <summary>
    /// A business rule refused the request; its message is shown to the caller.
    /// </summary>
    public class SOLRANEXBusinessException : Exception
    {
        public SOLRANEXBusinessException(string message) : base(message)
        {
        }
    }
}
