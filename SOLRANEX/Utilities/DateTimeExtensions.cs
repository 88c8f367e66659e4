using System;
using System.Configuration;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Date helpers for machines whose clock is not in the system's time zone (a developer's local machine).
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time in the system's time zone: UTC plus the DefaultAddedHourToTimezoneUTC hours of the application settings
        /// (the same offset the Cube applies per bank); the time unchanged when the setting is absent.
        /// </summary>
        public static DateTime CorrectNow(this DateTime value)
        {
            int hours;
            // A missing or non-integer setting fails TryParse and the value is returned unchanged.
            // The result is marked Unspecified because it is neither UTC nor the machine's local
            // time.
            if (int.TryParse(ConfigurationManager.AppSettings["DefaultAddedHourToTimezoneUTC"], out hours))
                return DateTime.SpecifyKind(value.ToUniversalTime().AddHours(hours), DateTimeKind.Unspecified);
            return value;
        }
    }
}
