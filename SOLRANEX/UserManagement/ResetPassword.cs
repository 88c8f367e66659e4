/*
 * Replaces a user's membership password with a hash of the new one, forces a password change on
 * his profile, clears his failed sign-in trials and sends him the new password. Execute keeps the
 * loaded profile in the user field, which AfterExecute reads for the audit, so the audit relies on
 * Execute having loaded it. The audit records only that a reset happened, never the password.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.UserManagement
{
    /// <summary>
    /// Gives a user a new password (User/ResetPassword) that he must change at his next sign-in, sent to him with his
    /// bank's UserResetPassword templates; a user locked by failed sign-ins is let in again.
    /// </summary>
    public class ResetPassword : ResetPassword<ResetPasswordReq, ResetPasswordRes>
    {
    }

    public class ResetPassword<T, R> : TransformOperationBase<T, R>
        where T : ResetPasswordReq, new()
        where R : ResetPasswordRes, new()
    {
        private UserProfile user;

        protected override void ValidateRequest(T requestParameter)
        {
            // An empty password is refused, and so is any mismatch, including a difference in case
            // only, e.g. "abc" against "abC".
            if (string.IsNullOrEmpty(requestParameter.NewPassword) || requestParameter.NewPassword != requestParameter.ConfirmPassword)
            {
                throw new SOLRANEXBusinessException("The password and confirmation password do not match");
            }
        }

        public override List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            return new List<DataAudit> { new DataAudit { FieldName = "Password", FieldOldValue = string.Empty, FieldNewValue = "reset" } };
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            user = UserProfileDBHelper.GetUserProfile(requestParameter.UserId, false);
            // A missing profile and a profile without a membership account end in the same
            // not-found error.
            var membership = user == null ? null : WebPagesMembershipDBHelper.GetMembershipByUserName(user.UserName);
            if (membership == null)
            {
                throw new DataNotFoundException("User not found");
            }
            membership.Password = PasswordHash.HashPassword(requestParameter.NewPassword);
            // The salt is cleared; the stored value comes from PasswordHash.HashPassword alone.
            membership.PasswordSalt = string.Empty;
            membership.PasswordChangedDate = DateTime.Now;
            WebPagesMembershipDBHelper.UpdateMembership(membership);

            user.ForceChangePassword = true;
            // Only Locked is changed; other statuses such as InActive stay, so a reset does not
            // reopen an inactive user.
            if (user.Status == (int)UserStatus.Locked)
            {
                user.Status = (int)UserStatus.WaitingPasswordChange;
            }
            UserProfileDBHelper.SaveUserProfile(user);
            // Clearing the trials means the failed-trial count used by UserSignIn.CountFailedTrial
            // starts again from zero.
            LoginTrialsDetailsDBHelper.RestUserLoginTrialDetailsByUserId(user.UserId);
            UserCredentialsNotifier.Send(user, requestParameter.NewPassword, CTMS.Constants.EmailTermplateType.UserResetPassword);
            responseParameter.Success = SuccessEnum.Success;
        }

        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            SaveDirectChangeAudit(requestParameter, PipelineOperations.RegisterUser, PipelineActions.Edit, user.UserId, user.UserName, user.BankId);
        }
    }
}
