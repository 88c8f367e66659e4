/*
 * Calls the UserLogin operation in process against accounts the test writes into the database. It
 * covers a correct and a wrong password, and the lock after repeated failures. NewUser stores a
 * membership row with a hashed password and an active admin profile under a random name, so the
 * tests share no accounts.
 */
using System;
using Common.Constants;
using Common.Message.UserMessages;
using Framework.Definitions;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.UserManagement;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>The portal's sign-in through the Cube (User/UserLogin) against the membership accounts in the database.</summary>
    public class UserLoginTests
    {
        private static string NewUser(string password)
        {
            // login_ plus 12 hex digits of a new GUID keeps each test's account unique.
            var userName = "login_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            WebPagesMembershipDBHelper.InsertMembership(userName, new WebPagesMembership
            {
                CreateDate = DateTime.Now, IsConfirmed = true, Password = PasswordHash.HashPassword(password), PasswordSalt = string.Empty
            });
            UserProfileDBHelper.SaveUserProfile(new UserProfile
            {
                UserName = userName, FullName = "Login Test", UserType = SystemUserType.Admin.ToString(), Status = (int)UserStatus.Active
            });
            return userName;
        }

        [Fact]
        public void UserLogin_signs_in_with_the_right_password_and_refuses_a_wrong_one_with_its_message()
        {
            var userName = NewUser("Right#Pass1");

            var refused = new UserLogin().ExecuteOperation(new UserLoginReq { UserName = userName, Password = "wrong", RequestIp = "127.0.0.1" });
            Assert.Equal(SuccessEnum.Failure, refused.Success);
            Assert.Equal(new[] { BusinessExceptionConstants.InvalidUserNameOrPassword }, refused.Errors);
            Assert.Null(refused.User);

            var signedIn = new UserLogin().ExecuteOperation(new UserLoginReq { UserName = userName, Password = "Right#Pass1" });
            Assert.Equal(SuccessEnum.Success, signedIn.Success);
            Assert.Equal(userName, signedIn.User.UserName);
            // A successful sign-in writes its new session ID to the stored profile and marks the
            // profile online, and the next lines read both back.
            Assert.False(string.IsNullOrEmpty(signedIn.SessionId));
            var stored = UserProfileDBHelper.GetUserProfileByUserName(userName);
            Assert.Equal(signedIn.SessionId, stored.CurrentSessionId);
            Assert.True(stored.IsOnline);
        }

        [Fact]
        public void UserLogin_locks_the_user_after_the_allowed_failed_trials_even_for_the_right_password()
        {
            var userName = NewUser("Right#Pass2");

            UserLoginRes last = null;
            // Five wrong passwords in a row; by the fifth, the answer is already UserIsLocked.
            for (int i = 0; i < 5; i++)
                last = new UserLogin().ExecuteOperation(new UserLoginReq { UserName = userName, Password = "wrong" + i });
            Assert.Equal(new[] { BusinessExceptionConstants.UserIsLocked }, last.Errors);

            // Once the user is locked, even the right password is refused, and the stored status
            // is Locked.
            var afterLock = new UserLogin().ExecuteOperation(new UserLoginReq { UserName = userName, Password = "Right#Pass2" });
            Assert.Equal(SuccessEnum.Failure, afterLock.Success);
            Assert.Equal(new[] { BusinessExceptionConstants.UserIsLocked }, afterLock.Errors);
            Assert.Equal((int)UserStatus.Locked, UserProfileDBHelper.GetUserProfileByUserName(userName).Status);
        }
    }
}
