using System;
using Common.Constants;
using Common.Exceptions;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.UserManagement
{
    /// <summary>
    /// Completes a sign-in that UserLogin answered with IsOtpRequired (User/ValidateOtp): takes the verification code sent
    /// to the user (once, before it expires) and opens his session; a wrong code counts a failed trial.
    /// </summary>
    public class ValidateOtp : ValidateOtp<ValidateOtpReq, ValidateOtpRes>
    {
    }

    public class ValidateOtp<T, R> : TransformOperationBase<T, R>
        where T : ValidateOtpReq, new()
        where R : ValidateOtpRes, new()
    {
        public override bool AllowAnonymous
        {
            get { return true; }
            // The setter ignores its value; the code is checked before any session exists.
            set { }
        }

        protected override bool IgnoreCheckMaintenanceMode
        {
            get { return true; }
        }

        protected override void ValidateRequest(T requestParameter)
        {
            // A request with a UserId of zero or less, or a blank code, is refused before any
            // lookup.
            if (requestParameter.UserId <= 0 || string.IsNullOrWhiteSpace(requestParameter.VerificationCode))
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidVerificationCode);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var user = UserProfileDBHelper.GetUserProfile(requestParameter.UserId, false);
            // Checked again here because the user may have been locked or changed since UserLogin.
            UserSignIn.CheckCanSignIn(user);

            // Any answer other than true counts a failed trial, so repeated wrong codes lock the
            // user as wrong passwords do.
            if (!LoginVerificationsDBHelper.CheckIfLoginVerfictinCodeExpired(user.UserId, requestParameter.VerificationCode.Trim(), DateTime.Now))
            {
                throw UserSignIn.CountFailedTrial(user, requestParameter.RequestIp, "Wrong verification code", BusinessExceptionConstants.InvalidVerificationCode);
            }

            // A new session id is issued here, and the user's failed trials are cleared.
            responseParameter.SessionId = UserSignIn.Open(user);
            responseParameter.User = user;
            responseParameter.ForceChangePassword = UserSignIn.MustChangePassword(user);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
