using System;
using System.Web.Security;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;

namespace SOLRANEX.Security
{
    /// <summary>
    /// The membership provider behind System.Web.Security.Membership (configured in the Cube's config): user accounts in
    /// webpages_Membership, passwords kept as PasswordHash hashes. Validating counts the failures since the last success.
    /// </summary>
    public class WebPagesMembershipProvider : MembershipProvider
    {
        public override string ApplicationName { get; set; } = "SOLRANEX";

        public override bool EnablePasswordReset => true;

        public override bool EnablePasswordRetrieval => false;

        public override int MaxInvalidPasswordAttempts => int.MaxValue;

        public override int MinRequiredNonAlphanumericCharacters => 0;

        public override int MinRequiredPasswordLength => 1;

        public override int PasswordAttemptWindow => 0;

        public override MembershipPasswordFormat PasswordFormat => MembershipPasswordFormat.Hashed;

        public override string PasswordStrengthRegularExpression => string.Empty;

        public override bool RequiresQuestionAndAnswer => false;

        public override bool RequiresUniqueEmail => false;

        public override bool ValidateUser(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username) || password == null)
                return false;
            var membership = WebPagesMembershipDBHelper.GetMembershipByUserName(username);
            if (membership == null || membership.IsConfirmed == false)
                return false;

            bool valid = PasswordHash.VerifyHashedPassword(membership.Password, password);
            if (valid)
            {
                if (membership.PasswordFailuresSinceLastSuccess != 0)
                {
                    membership.PasswordFailuresSinceLastSuccess = 0;
                    WebPagesMembershipDBHelper.UpdateMembership(membership);
                }
            }
            else
            {
                membership.PasswordFailuresSinceLastSuccess++;
                membership.LastPasswordFailureDate = DateTime.Now;
                WebPagesMembershipDBHelper.UpdateMembership(membership);
            }
            return valid;
        }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer,
            bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                status = MembershipCreateStatus.InvalidUserName;
                return null;
            }
            if (string.IsNullOrEmpty(password))
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }
            if (WebPagesMembershipDBHelper.GetMembershipByUserName(username) != null)
            {
                status = MembershipCreateStatus.DuplicateUserName;
                return null;
            }

            var now = DateTime.Now;
            int userId = WebPagesMembershipDBHelper.InsertMembership(username, new WebPagesMembership
            {
                CreateDate = now,
                IsConfirmed = isApproved,
                Password = PasswordHash.HashPassword(password),
                PasswordSalt = string.Empty,
                PasswordChangedDate = now
            });
            status = MembershipCreateStatus.Success;
            return new MembershipUser(Name, username, userId, email, null, null, isApproved, false, now, now, now, now, DateTime.MinValue);
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            if (string.IsNullOrEmpty(newPassword) || !ValidateUser(username, oldPassword))
                return false;
            var membership = WebPagesMembershipDBHelper.GetMembershipByUserName(username);
            membership.Password = PasswordHash.HashPassword(newPassword);
            membership.PasswordSalt = string.Empty;
            membership.PasswordChangedDate = DateTime.Now;
            return WebPagesMembershipDBHelper.UpdateMembership(membership);
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            throw new NotSupportedException("Accounts have no password question");
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            throw new NotSupportedException("Users are deleted through their profile status");
        }

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException("Users are searched through their profiles");
        }

        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException("Users are searched through their profiles");
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException("Users are searched through their profiles");
        }

        public override int GetNumberOfUsersOnline()
        {
            throw new NotSupportedException("Users are searched through their profiles");
        }

        public override string GetPassword(string username, string answer)
        {
            throw new NotSupportedException("Passwords are kept hashed");
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            throw new NotSupportedException("Users are read through their profiles");
        }

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            throw new NotSupportedException("Users are read through their profiles");
        }

        public override string GetUserNameByEmail(string email)
        {
            throw new NotSupportedException("Users are read through their profiles");
        }

        public override string ResetPassword(string username, string answer)
        {
            throw new NotSupportedException("Passwords are reset by the ResetPassword operation");
        }

        public override bool UnlockUser(string userName)
        {
            throw new NotSupportedException("Users are unlocked through their profile status");
        }

        public override void UpdateUser(MembershipUser user)
        {
            throw new NotSupportedException("Users are updated through their profiles");
        }
    }
}
