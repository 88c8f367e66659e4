/*
 * Holds the fixed English messages the management operations raise as exceptions, so each failure
 * has one shared text.
 */
namespace Common.Constants
{
    /// <summary>
    /// Messages of the exceptions the management operations raise.
    /// </summary>
    public static class BusinessExceptionConstants
    {
        public const string InvalidRequest = "Invalid Request";
        public const string AppVersionNotExist = "Application version does not exist";
        public const string SeletedTerminalsCount = "No terminals selected";
        public const string DeleteObjectError = "The item could not be deleted";
        public const string MaintenanceMode = "The system is under maintenance, please try again later";
        public const string UnexpectedError = "An unexpected error occurred, please try again later";
        /// <summary>
        /// The login messages from here on tell a wrong credential apart from a locked, inactive,
        /// expired or unapproved user.
        /// </summary>
        public const string InvalidUserNameOrPassword = "Invalid user name or password";
        public const string UserIsLocked = "The user is locked after too many failed logins, please contact the administrator";
        public const string UserIsBlocked = "The user is not active";
        public const string UserIsExpired = "The user has expired";
        public const string UserIsNotApproved = "The user is not approved yet";
        /// <summary>
        /// Covers a verification code that is wrong and one that has expired with the same text.
        /// </summary>
        public const string InvalidVerificationCode = "The verification code is wrong or has expired";
    }
}
