using System;
using Common.DbPropertyLayer;
using Common.Message.AuditLogMessagess;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// Writes an entry of the portal's Audit attribute (Log/LogAudit): the page the user opened (controller/action,
    /// address) in his session's audit log. Its auditing level and type are the portal's (not the pipeline operations
    /// and actions of the Cube's changes) and are not kept.
    /// </summary>
    public class LogAudit : LogAudit<LogAuditReq, TransformResponseBase>
    {
    }

    public class LogAudit<T, R> : TransformOperationBase<T, R>
        where T : LogAuditReq, new()
        where R : TransformResponseBase, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            AuditsDBHelper.SaveAudit(new Audit
            {
                SessionId = requestParameter.AuditLogSessionId ?? requestParameter.SessionId,
                IpAddress = requestParameter.RequestIp,
                UserId = profile.UserId,
                UserName = profile.UserName,
                Data = JsonConvert.SerializeObject(new
                {
                    ActionDate = requestParameter.Date == DateTime.MinValue ? DateTime.Now : requestParameter.Date,
                    ActionName = requestParameter.Controller + "/" + requestParameter.Action,
                    ActionValue = requestParameter.Url,
                    BankId = profile.BankId,
                    IsSucceeded = requestParameter.Succeeded
                })
            });
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
