using System;

namespace Common.Exceptions
{
    /// <summary>
    /// The user may not see or change the data asked for.
    /// </summary>
    public class DataAuthException : Exception
    {
        /// <summary>
        /// The parameterless form gives no detail about which data was asked for.
        /// </summary>
        public DataAuthException() : base("Unauthorized")
        {
        }

        public DataAuthException(string message) : base(message)
        {
        }
    }
}
