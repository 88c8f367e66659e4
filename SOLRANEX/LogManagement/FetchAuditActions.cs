using System;
using Common.Message.AuditLogMessagess;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// The actions of an audited session between two times, or the one action AuditLogId (Log/FetchAuditActions),
    /// with the bank of the session's user; a bank's user sees the actions on his bank only.
    /// </summary>
    public class FetchAuditActions : FetchAuditActions<FetchAuditLogReq, FetchAuditLogRes>
    {
    }

    public class FetchAuditActions<T, R> : TransformOperationBase<T, R>
        where T : FetchAuditLogReq, new()
        where R : FetchAuditLogRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // One action (AuditLogId) is fetched at any time; a session's between its times (MinActionDate unset: from its start).
            var isOneAction = requestParameter.AuditLogId > 0;
            // A user with no bank passes 0. MaxActionDate is passed as given, unset or not; one
            // action ignores both dates.
            responseParameter.AuditActionLogs = AuditsDBHelper.GetAuditActionsBySessionId(requestParameter.AuditSessionId,
                requestParameter.AuditLogId, profile.BankId ?? 0,
                isOneAction || requestParameter.MinActionDate == default(DateTime) ? null : (DateTime?)requestParameter.MinActionDate,
                isOneAction ? null : requestParameter.MaxActionDate, requestParameter.UserName, requestParameter.RequestorRoleType);
            // The bank is looked up only when a user name is given; an unknown user leaves
            // UserBankId null.
            var user = string.IsNullOrWhiteSpace(requestParameter.UserName) ? null : UserProfileDBHelper.GetUserProfileByUserName(requestParameter.UserName);
            responseParameter.UserBankId = user == null ? null : user.BankId;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
