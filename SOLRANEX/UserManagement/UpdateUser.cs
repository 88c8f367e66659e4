/*
 * Overwrites the editable profile fields of the user named by UserId and, when an access list is
 * sent, replaces all his approval module access rows with its distinct entries. BeforeExecute
 * captures the stored profile and access ids before Execute writes, so GetChangingForAudit
 * compares old values with requested ones and AfterExecute can name the user. A blank UserRole
 * keeps the stored role, and a null access list leaves access untouched; the other fields are
 * copied as sent, nulls included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Updates a portal user's profile and, when given, its approval module access.
    /// </summary>
    public class UpdateUser : UpdateUser<UpdateUserReq, UpdateUserRes>
    {
    }

    public class UpdateUser<T, R> : TransformOperationBase<T, R>
        where T : UpdateUserReq, new()
        where R : UpdateUserRes, new()
    {
        private UserProfile userForAudit;
        /// <summary>
        /// The operation ids of the stored access rows, empty when the helper returns none.
        /// </summary>
        private List<int> approvalAccessForAudit;

        /// <summary>
        /// Loads the maker of the request (its CurrentUserId) as the operation's user, as when the request was made.
        /// </summary>
        public override void FillPipelineData(T requestParameter)
        {
            // A null CurrentUserId, or one of 0 or less, leaves the inherited profile as it was.
            if (requestParameter.CurrentUserId.HasValue && requestParameter.CurrentUserId.Value > 0)
            {
                profile = UserProfileDBHelper.GetUserProfile(requestParameter.CurrentUserId.Value, false);
            }
        }

        public override void FillCurrentDataForAudit(T requestParameter)
        {
            userForAudit = UserProfileDBHelper.GetUserProfile(requestParameter.UserId, true);
            var access = ApprovalModuleAccessDBHelper.GetApprovalModuleAccessByUserId(requestParameter.UserId);
            // A null result becomes an empty list, so an audit against a user with no rows records
            // "" as the old value.
            approvalAccessForAudit = access == null ? new List<int>() : access.Select(a => a.PipelineOperation).ToList();
        }

        public override List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            var old = userForAudit ?? new UserProfile();
            var changes = new List<DataAudit>();
            // Each value is compared as it will be written; e.g. a sent null Phone over a stored
            // "555" records "555" to "".
            AddChange(changes, "FullName", old.FullName, requestParameter.FullName);
            AddChange(changes, "Email", old.Email, requestParameter.Email);
            AddChange(changes, "Phone", old.Phone, requestParameter.Phone);
            // Mirrors Execute: a blank role is audited as the stored role, so nothing is recorded
            // for it.
            AddChange(changes, "UserRole", old.UserType, string.IsNullOrWhiteSpace(requestParameter.UserRole) ? old.UserType : requestParameter.UserRole);
            AddChange(changes, "BankId", old.BankId, requestParameter.BankId);
            AddChange(changes, "TerminalNodeId", old.TerminalNodeId, requestParameter.TerminalNodeId);
            AddChange(changes, "MerchantBranchId", old.MerchantBranchId, requestParameter.MerchantBranchId);
            AddChange(changes, "NotificationMethod", old.NotificationMethod, requestParameter.NotificationMethod);
            AddChange(changes, "ExpirationDate", old.ExpirationDate, requestParameter.ExpirationDate);
            // Audited only when a list is sent. Both sides are sorted and the new one is made
            // distinct, so order and repeats don't count; e.g. stored [9,4] and sent [4,9,9] both
            // give "4,9" and nothing is recorded.
            if (requestParameter.ApprovalModuleAccessList != null)
            {
                AddChange(changes, "ApprovalModuleAccessList",
                    string.Join(",", (approvalAccessForAudit ?? new List<int>()).OrderBy(a => a)),
                    string.Join(",", requestParameter.ApprovalModuleAccessList.Distinct().OrderBy(a => a)));
            }
            return changes;
        }

        /// <summary>
        /// Compares the two values as text with null taken as empty, recording only a difference.
        /// </summary>
        private static void AddChange(List<DataAudit> changes, string fieldName, object oldValue, object newValue)
        {
            var oldText = oldValue == null ? string.Empty : oldValue.ToString();
            var newText = newValue == null ? string.Empty : newValue.ToString();
            if (oldText != newText)
            {
                changes.Add(new DataAudit { FieldName = fieldName, FieldOldValue = oldText, FieldNewValue = newText });
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Loaded again here for the write, separately from the audit copy in userForAudit.
            var user = UserProfileDBHelper.GetUserProfile(requestParameter.UserId, false);
            if (user == null)
            {
                throw new DataNotFoundException("User not found");
            }

            // Values are copied as sent, so a null in the request clears the stored field.
            user.FullName = requestParameter.FullName;
            user.Email = requestParameter.Email;
            user.Phone = requestParameter.Phone;
            if (!string.IsNullOrWhiteSpace(requestParameter.UserRole))
            {
                user.UserType = requestParameter.UserRole;
            }
            user.BankId = requestParameter.BankId;
            user.TerminalNodeId = requestParameter.TerminalNodeId;
            user.MerchantBranchId = requestParameter.MerchantBranchId;
            user.NotificationMethod = requestParameter.NotificationMethod;
            user.ExpirationDate = requestParameter.ExpirationDate;
            UserProfileDBHelper.SaveUserProfile(user);

            if (requestParameter.ApprovalModuleAccessList != null)
            {
                // All existing rows are deleted before the sent ones are saved; an empty list
                // therefore removes all access, while a null list skips this block.
                ApprovalModuleAccessDBHelper.DeleteApprovalModuleAccessByUserId(user.UserId);
                foreach (var pipelineOperation in requestParameter.ApprovalModuleAccessList.Distinct())
                {
                    ApprovalModuleAccessDBHelper.SaveApprovalModuleAccess(new ApprovalModuleAccess { UserId = user.UserId, PipelineOperation = pipelineOperation });
                }
            }

            responseParameter.UserId = user.UserId;
            responseParameter.Success = SuccessEnum.Success;
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            FillCurrentDataForAudit(requestParameter);
        }

        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            // The user name comes from the stored profile, falling back to the request's UserName
            // when none was found; the bank comes from the request.
            SaveDirectChangeAudit(requestParameter, PipelineOperations.RegisterUser, PipelineActions.Edit, responseParameter.UserId,
                userForAudit == null ? requestParameter.UserName : userForAudit.UserName, requestParameter.BankId);
        }
    }
}
