/*
 * Creates a membership account for the requested user name and password, then a profile that
 * starts in WaitingPasswordChange with a forced password change, then one approval module access
 * row per distinct operation id, and finally sends the credentials. ValidateRequest refuses a
 * missing user name, password or role, and a user name some profile already holds, before anything
 * is written. The id returned when the profile is saved flows into the access rows, the response
 * and the audit written after execution. The audit is built from the request alone, as additions
 * with empty old values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.UserManagement
{
    /// <summary>
    /// Registers a new portal user: its membership account (user name and password) and its profile with its approval module access;
    /// the user is told his credentials as his NotificationMethod asks.
    /// </summary>
    public class RegisterUser : RegisterUser<RegisterUserReq, RegisterUserRes>
    {
    }

    public class RegisterUser<T, R> : TransformOperationBase<T, R>
        where T : RegisterUserReq, new()
        where R : RegisterUserRes, new()
    {
        /// <summary>
        /// Loads the maker of the request (the user who registered it) as the operation's user, as when the request was made.
        /// </summary>
        public override void FillPipelineData(T requestParameter)
        {
            // CreatedUserID takes precedence over CurrentUserId; e.g. CreatedUserID null and
            // CurrentUserId 7 loads profile 7. When both are null, or the chosen id is 0 or less,
            // the inherited profile is left as it was.
            var makerId = requestParameter.CreatedUserID ?? requestParameter.CurrentUserId;
            if (makerId.HasValue && makerId.Value > 0)
            {
                profile = UserProfileDBHelper.GetUserProfile(makerId.Value, false);
            }
        }

        public override List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            var fields = new Dictionary<string, object>
            {
                { "UserName", requestParameter.UserName },
                { "FullName", requestParameter.FullName },
                { "Email", requestParameter.Email },
                { "Phone", requestParameter.Phone },
                { "UserRole", requestParameter.UserRole },
                { "BankId", requestParameter.BankId },
                { "TerminalNodeId", requestParameter.TerminalNodeId },
                { "MerchantRefId", requestParameter.MerchantRefId },
                { "MerchantBranchId", requestParameter.MerchantBranchId },
                { "NotificationMethod", requestParameter.NotificationMethod },
                { "ExpirationDate", requestParameter.ExpirationDate },
                { "ApprovalModuleAccessList", requestParameter.ApprovalModuleAccessList == null ? null : string.Join(",", requestParameter.ApprovalModuleAccessList) }
            };
            // Fields whose text is null, empty or whitespace are dropped; e.g. Phone "" yields no
            // entry and an access list [3,5] yields "3,5". An empty access list joins to "" and is
            // dropped too. The password is not among the fields, so it never enters the audit.
            return fields.Where(f => f.Value != null && !string.IsNullOrWhiteSpace(f.Value.ToString()))
                .Select(f => new DataAudit { FieldName = f.Key, FieldOldValue = string.Empty, FieldNewValue = f.Value.ToString() })
                .ToList();
        }

        protected override void ValidateRequest(T requestParameter)
        {
            if (string.IsNullOrWhiteSpace(requestParameter.UserName) || string.IsNullOrWhiteSpace(requestParameter.Password)
                || string.IsNullOrWhiteSpace(requestParameter.UserRole))
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            if (UserProfileDBHelper.GetUserProfileByUserName(requestParameter.UserName) != null)
            {
                throw new SOLRANEXBusinessException("User name already exists");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            MembershipCreateStatus status;
            // The question and answer are passed as null and the account is created approved
            // (true); the outcome arrives only through the status out parameter.
            Membership.CreateUser(requestParameter.UserName, requestParameter.Password, requestParameter.Email, null, null, true, out status);
            if (status != MembershipCreateStatus.Success)
            {
                // The message is the enum name, e.g. "InvalidPassword". Nothing has been saved yet
                // when this throws.
                throw new SOLRANEXBusinessException(status.ToString());
            }

            // Status WaitingPasswordChange together with ForceChangePassword true makes
            // UserSignIn.MustChangePassword answer true at the user's first sign-in.
            var user = new UserProfile
            {
                UserName = requestParameter.UserName,
                FullName = requestParameter.FullName,
                Email = requestParameter.Email,
                Phone = requestParameter.Phone,
                UserType = requestParameter.UserRole,
                BankId = requestParameter.BankId,
                TerminalNodeId = requestParameter.TerminalNodeId,
                MerchantRefId = requestParameter.MerchantRefId,
                MerchantBranchId = requestParameter.MerchantBranchId,
                NotificationMethod = requestParameter.NotificationMethod,
                ExpirationDate = requestParameter.ExpirationDate,
                IsDeleted = requestParameter.IsDeleted,
                Status = (int)UserStatus.WaitingPasswordChange,
                ForceChangePassword = true,
                CreatedByUserId = requestParameter.CreatedUserID ?? requestParameter.CurrentUserId
            };
            // The value SaveUserProfile returns is taken as the new id and cast to int; the access
            // rows, the response and the audit all use it. If a later step throws, the membership
            // account and the profile stay saved.
            user.UserId = (int)UserProfileDBHelper.SaveUserProfile(user);

            if (requestParameter.ApprovalModuleAccessList != null)
            {
                // Distinct stores each operation once; e.g. [4,4,9] saves rows for 4 and 9 only.
                foreach (var pipelineOperation in requestParameter.ApprovalModuleAccessList.Distinct())
                {
                    ApprovalModuleAccessDBHelper.SaveApprovalModuleAccess(new ApprovalModuleAccess { UserId = user.UserId, PipelineOperation = pipelineOperation });
                }
            }

            // The plain password from the request is passed here because the notifier is what
            // tells the user his credentials.
            UserCredentialsNotifier.Send(user, requestParameter.Password, CTMS.Constants.EmailTermplateType.UserCreation);

            responseParameter.UserId = user.UserId;
            responseParameter.Success = SuccessEnum.Success;
        }

        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            // The audit is recorded under RegisterUser/Add against the new id and the requested
            // user name and bank.
            SaveDirectChangeAudit(requestParameter, PipelineOperations.RegisterUser, PipelineActions.Add, responseParameter.UserId,
                requestParameter.UserName, requestParameter.BankId);
        }
    }
}
