/*
 * Sets a user to Active or InActive and audits the change. BeforeExecute loads the user and his
 * current status into fields, Execute changes and saves the profile, and AfterExecute records an
 * enable or disable entry. GetChangingForAudit reports the status as its old and new enum names.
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

namespace SOLRANEX.UserManagement
{
    /// <summary>
    /// Activates or deactivates a user (User/Activate): an activated user is no longer deleted or locked and his
    /// failed sign-ins are forgotten.
    /// </summary>
    public class ActivateUser : ActivateUser<ActivateUserReq, ActivateUserRes>
    {
    }

    public class ActivateUser<T, R> : TransformOperationBase<T, R>
        where T : ActivateUserReq, new()
        where R : ActivateUserRes, new()
    {
        private UserProfile user;
        private int oldStatus;

        protected override void ValidateRequest(T requestParameter)
        {
            // A null Status also fails both tests, so Execute can read Status.Value.
            if (requestParameter.Status != (int)UserStatus.Active && requestParameter.Status != (int)UserStatus.InActive)
            {
                throw new SOLRANEXBusinessException("Please select the user's status");
            }
        }

        public override void FillCurrentDataForAudit(T requestParameter)
        {
            user = UserProfileDBHelper.GetUserProfile(requestParameter.UserId, true);
            if (user == null)
            {
                throw new DataNotFoundException("User not found");
            }
            // Kept before Execute overwrites user.Status, so the audit can show the old value.
            oldStatus = user.Status;
        }

        public override List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            return new List<DataAudit>
            {
                new DataAudit { FieldName = "Status", FieldOldValue = ((UserStatus)oldStatus).ToString(), FieldNewValue = ((UserStatus)requestParameter.Status).ToString() }
            };
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Loads user for Execute, which has no lookup of its own.
            FillCurrentDataForAudit(requestParameter);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            user.Status = requestParameter.Status.Value;
            if (user.Status == (int)UserStatus.Active)
            {
                // Activating also clears the deleted flag and resets the user's failed sign-in
                // record.
                user.IsDeleted = false;
                LoginTrialsDetailsDBHelper.RestUserLoginTrialDetailsByUserId(user.UserId);
            }
            else
            {
                // Deactivating marks the user offline and clears his stored session id.
                user.IsOnline = false;
                user.CurrentSessionId = null;
            }
            UserProfileDBHelper.SaveUserProfile(user);
            responseParameter.Success = SuccessEnum.Success;
        }

        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            // The action follows the saved status: Active gives ComponentEnable and InActive gives
            // ComponentDisable, both under the RegisterUser operation.
            SaveDirectChangeAudit(requestParameter, PipelineOperations.RegisterUser,
                user.Status == (int)UserStatus.Active ? PipelineActions.ComponentEnable : PipelineActions.ComponentDisable,
                user.UserId, user.UserName, user.BankId);
        }
    }
}
