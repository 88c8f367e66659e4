using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.UserManagement
{
    /// <summary>
    /// The rules of a portal sign-in shared by UserLogin and ValidateOtp: who may sign in, the failed trials that lock
    /// a user, and the session a completed sign-in opens.
    /// </summary>
    internal static class UserSignIn
    {
        /// <summary>
        /// Used when UsersMaxLoginTrials is missing, not a number, or zero or less;
        /// DefaultLoginTrialMinutes stands in for UsersLoginTrialForLastMinutes the same way.
        /// </summary>
        private const int DefaultMaxLoginTrials = 5;
        private const int DefaultLoginTrialMinutes = 30;

        /// <summary>Refuses a user who may not sign in (deleted, locked, inactive, not approved or expired).</summary>
        public static void CheckCanSignIn(UserProfile profile)
        {
            // A missing or deleted user gets the same message as a wrong password, so the answer
            // does not show whether the name exists.
            if (profile == null || profile.IsDeleted || profile.Status == (int)UserStatus.Deleted)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidUserNameOrPassword);
            // Any status not listed below, WaitingPasswordChange among them, may sign in.
            switch ((UserStatus)profile.Status)
            {
                case UserStatus.Locked:
                    throw new SOLRANEXBusinessException(BusinessExceptionConstants.UserIsLocked);
                case UserStatus.InActive:
                    throw new SOLRANEXBusinessException(BusinessExceptionConstants.UserIsBlocked);
                case UserStatus.PendingApproval:
                case UserStatus.RejectedApproval:
                    throw new SOLRANEXBusinessException(BusinessExceptionConstants.UserIsNotApproved);
            }
            // Expiry is compared with local time.
            if (profile.ExpirationDate.HasValue && profile.ExpirationDate.Value < DateTime.Now)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.UserIsExpired);
        }

        /// <summary>
        /// Counts a failed trial of the user; when the trials within the configured minutes reach the configured
        /// maximum the user is locked. Answers the exception to refuse the sign-in with.
        /// </summary>
        public static SOLRANEXBusinessException CountFailedTrial(UserProfile profile, string ipAddress, string notes, string message)
        {
            // The trial is saved before counting, so it counts itself: with the defaults, the
            // fifth failure within 30 minutes locks the user.
            LoginTrialsDetailsDBHelper.Save(new LoginTrialsDetails { UserId = profile.UserId, DateTime = DateTime.Now, IpAddress = ipAddress, Notes = notes });

            int maxTrials = ConfInt(ConfParameterConstants.UsersMaxLoginTrials, DefaultMaxLoginTrials);
            int minutes = ConfInt(ConfParameterConstants.UsersLoginTrialForLastMinutes, DefaultLoginTrialMinutes);
            var trials = LoginTrialsDetailsDBHelper.GetLoginTrialDetailsByUserLoginTrialForLastMinutes(profile.UserId, minutes);
            if (trials != null && trials.Count() >= maxTrials)
            {
                profile.Status = (int)UserStatus.Locked;
                // A locked user is also marked offline.
                profile.IsOnline = false;
                UserProfileDBHelper.SaveUserProfile(profile);
                return new SOLRANEXBusinessException(BusinessExceptionConstants.UserIsLocked);
            }
            return new SOLRANEXBusinessException(message);
        }

        /// <summary>Opens the user's session: forgets his failed trials and marks him online with a new session id.</summary>
        public static string Open(UserProfile profile)
        {
            LoginTrialsDetailsDBHelper.RestUserLoginTrialDetailsByUserId(profile.UserId);
            // Each open replaces the previous session id, so a SignOut sent from the older session
            // no longer matches it.
            profile.CurrentSessionId = Guid.NewGuid().ToString("N");
            profile.LastActivityDate = DateTime.Now;
            profile.IsOnline = true;
            UserProfileDBHelper.SaveUserProfile(profile);
            return profile.CurrentSessionId;
        }

        /// <summary>Whether the user must change his password before using the portal.</summary>
        public static bool MustChangePassword(UserProfile profile)
        {
            // Either flag is enough: ResetPassword sets ForceChangePassword, and moves a Locked
            // user to WaitingPasswordChange.
            return profile.ForceChangePassword == true || profile.Status == (int)UserStatus.WaitingPasswordChange;
        }

        private static int ConfInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(SysConfigurationManager.GetConfParameterValue(key), out value) && value > 0 ? value : defaultValue;
        }
    }
}
