using System;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// General helpers of the platform.
    /// </summary>
    public static class SOLRANEXExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Seconds since 1970-01-01 UTC of a date (a local date is converted to UTC first).</summary>
        public static long ToUnixTime(this DateTime date)
        {
            // An Unspecified date counts as local time under ToUniversalTime. Fractions of a
            // second are truncated, not rounded.
            return (long)(date.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }
    }
}
