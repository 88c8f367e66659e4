using System;

namespace Common.Exceptions
{
    /// <summary>
    /// The signed-in user may not run the operation.
    /// </summary>
    public class SOLRANEXNotAuthorizedException : Exception
    {
        /// <summary>
        /// Unlike DataAuthException, this refuses the operation itself, not access to particular
        /// data.
        /// </summary>
        public SOLRANEXNotAuthorizedException() : base("Not Authorized")
        {
        }

        public SOLRANEXNotAuthorizedException(string message) : base(message)
        {
        }
    }
}
