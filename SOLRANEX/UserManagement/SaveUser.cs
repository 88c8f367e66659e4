/*
 * Writes the profile sent in the request under its UserId and audits the fields that changed.
 * BeforeExecute loads the stored profile into userForAudit before the write, so
 * GetChangingForAudit compares stored values with the sent ones. AfterExecute records a Delete
 * when the sent profile has IsDeleted set and an Edit otherwise.
 */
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
    /// Saves a user profile as given (the portal deletes a user this way: IsDeleted with the Deleted status).
    /// </summary>
    public class SaveUser : SaveUser<SaveUserReq, SaveUserRes>
    {
    }

    public class SaveUser<T, R> : TransformOperationBase<T, R>
        where T : SaveUserReq, new()
        where R : SaveUserRes, new()
    {
        private UserProfile userForAudit;

        public override void FillCurrentDataForAudit(T requestParameter)
        {
            // Loaded before Execute writes, so it holds the values as they were; a request without
            // a profile leaves it null.
            userForAudit = requestParameter.User == null ? null : UserProfileDBHelper.GetUserProfile(requestParameter.User.UserId, true);
        }

        public override List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            var changes = new List<DataAudit>();
            if (requestParameter.User == null)
            {
                return changes;
            }
            // When no stored profile was found, every non-empty sent field is recorded as changed
            // from empty.
            var old = userForAudit ?? new UserProfile();
            AddChange(changes, "UserName", old.UserName, requestParameter.User.UserName);
            AddChange(changes, "FullName", old.FullName, requestParameter.User.FullName);
            AddChange(changes, "Email", old.Email, requestParameter.User.Email);
            AddChange(changes, "Phone", old.Phone, requestParameter.User.Phone);
            // Booleans are compared through their text, so a change records "False" to "True".
            AddChange(changes, "IsDeleted", old.IsDeleted, requestParameter.User.IsDeleted);
            AddChange(changes, "Status", old.Status, requestParameter.User.Status);
            return changes;
        }

        private static void AddChange(List<DataAudit> changes, string fieldName, object oldValue, object newValue)
        {
            // Both sides are compared as text with null taken as empty, so null and "" count as
            // equal; e.g. a stored Phone of null and a sent "" record nothing.
            var oldText = oldValue == null ? string.Empty : oldValue.ToString();
            var newText = newValue == null ? string.Empty : newValue.ToString();
            if (oldText != newText)
            {
                changes.Add(new DataAudit { FieldName = fieldName, FieldOldValue = oldText, FieldNewValue = newText });
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Only a positive UserId is accepted; whether that user exists is not checked here.
            if (requestParameter.User == null || requestParameter.User.UserId <= 0)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            UserProfileDBHelper.SaveUserProfile(requestParameter.User);
            responseParameter.UserId = requestParameter.User.UserId;
            responseParameter.Success = SuccessEnum.Success;
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            FillCurrentDataForAudit(requestParameter);
        }

        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            // The user name and bank recorded come from the sent profile, not the stored one.
            SaveDirectChangeAudit(requestParameter, PipelineOperations.RegisterUser,
                requestParameter.User.IsDeleted ? PipelineActions.Delete : PipelineActions.Edit, responseParameter.UserId,
                requestParameter.User.UserName, requestParameter.User.BankId);
        }
    }
}
