using System;

namespace Common.Exceptions
{
    /// <summary>
    /// The data asked for does not exist.
    /// </summary>
    public class DataNotFoundException : Exception
    {
        /// <summary>
        /// The parameterless form does not say which record was missing.
        /// </summary>
        public DataNotFoundException() : base("Not Found")
        {
        }

        public DataNotFoundException(string message) : base(message)
        {
        }
    }
}
