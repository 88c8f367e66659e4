using System;
using System.Security.Cryptography;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.UserManagement
{
    /// <summary>
    /// The portal's sign-in (User/UserLogin): checks the user name and password against the membership account, counts
    /// a failed trial (locking the user after too many), and opens the user's session, or, when login verification is
    /// enabled (EnableLoginOtp), sends him a verification code that ValidateOtp takes.
    /// </summary>
    public class UserLogin : UserLogin<UserLoginReq, UserLoginRes>
    {
    }

    public class UserLogin<T, R> : TransformOperationBase<T, R>
        where T : UserLoginReq, new()
        where R : UserLoginRes, new()
    {
        /// <summary>
        /// Used when LoginOtpExpiryMinutes is missing, not a number, or zero or less.
        /// </summary>
        private const int DefaultOtpExpiryMinutes = 5;

        /// <summary>
        /// The membership accounts, read directly rather than through System.Web.Security.Membership: on Mono, touching
        /// Membership outside ASP.NET makes the configuration (connection strings) resolve against a web.config.
        /// </summary>
        private static readonly WebPagesMembershipProvider Accounts = new WebPagesMembershipProvider();

        public override bool AllowAnonymous
        {
            get { return true; }
            // The setter ignores its value, so sign-in is always allowed without a session.
            set { }
        }

        /// <summary>Administrators sign in during maintenance to end it; the other operations stay closed.</summary>
        protected override bool IgnoreCheckMaintenanceMode
        {
            get { return true; }
        }

        protected override void ValidateRequest(T requestParameter)
        {
            // The user name is trimmed before lookup; the password is checked exactly as typed.
            if (string.IsNullOrWhiteSpace(requestParameter.UserName) || string.IsNullOrEmpty(requestParameter.Password))
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidUserNameOrPassword);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var user = UserProfileDBHelper.GetUserProfileByUserName(requestParameter.UserName.Trim());
            // Runs before the password check, so a refused user's wrong passwords add no trials.
            // An unknown user gets the same message as a wrong password.
            UserSignIn.CheckCanSignIn(user);

            if (!Accounts.ValidateUser(user.UserName, requestParameter.Password))
            {
                // On the trial that reaches the maximum, the exception thrown is UserIsLocked
                // rather than the given message.
                throw UserSignIn.CountFailedTrial(user, requestParameter.RequestIp, "Wrong password", BusinessExceptionConstants.InvalidUserNameOrPassword);
            }

            // Set in both branches; with verification on, the client sends it back to ValidateOtp.
            responseParameter.UserId = user.UserId;
            if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.EnableLoginOtp))
            {
                // No session is opened and failed trials are not cleared until ValidateOtp accepts
                // the code.
                SendVerificationCode(user);
                responseParameter.IsOtpRequired = true;
            }
            else
            {
                responseParameter.SessionId = UserSignIn.Open(user);
                responseParameter.User = user;
                responseParameter.ForceChangePassword = UserSignIn.MustChangePassword(user);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>Keeps a new 6-digit code for the user (valid LoginOtpExpiryMinutes) and sends it to his mobile.</summary>
        private static void SendVerificationCode(UserProfile user)
        {
            // Refused even after a correct password when there is no mobile number to send the
            // code to.
            if (string.IsNullOrWhiteSpace(user.Phone))
            {
                throw new SOLRANEXBusinessException("The user has no mobile number to send the verification code to");
            }
            int minutes;
            if (!int.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.LoginOtpExpiryMinutes), out minutes) || minutes <= 0)
            {
                minutes = DefaultOtpExpiryMinutes;
            }

            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            // Four random bytes are read as an unsigned number, taken modulo 1,000,000 and
            // zero-padded: 4,000,001,234 gives "001234".
            var code = (BitConverter.ToUInt32(bytes, 0) % 1000000).ToString("D6");
            var message = string.Format("Your SOLRANEX verification code is {0}", code);
            var now = DateTime.Now;
            // The code is stored before the SMS is sent, so a failed send still leaves it stored
            // until it expires.
            LoginVerificationsDBHelper.SaveLoginVerifications(new LoginVerification
            {
                UserId = user.UserId,
                Message = "Login verification code",
                VerifactionCode = code,
                Date = now.Date,
                Time = now.TimeOfDay,
                ExpiryTime = now.AddMinutes(minutes)
            });

            if (!SmsGateway.Get(user.BankId).SendSms(user.Phone, message, "Login verification code", 0, user.BankId))
            {
                throw new SOLRANEXBusinessException("The verification code could not be sent, please try again");
            }
        }
    }
}
