using System;
using System.Diagnostics;
using System.Linq;
using System.Web.Mvc;
using Newtonsoft.Json;
using Portal.Models;

namespace AdvancedAuditing.Models
{
    /// <summary>
    /// Writes an entry of the audit log through the Cube (Log/LogAudit) for each run of the action: who, from where,
    /// which action with which arguments, its auditing level and operation type. The level and type are taken as the
    /// controllers give them (a number or a member of one of the auditing enums) and kept as numbers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class AuditAttribute : ActionFilterAttribute
    {
        public AuditAttribute()
        {
            AuditingLevel = 1;
            OperationType = -1;
        }

        public object AuditingLevel { get; set; }

        public object OperationType { get; set; }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            try
            {
                var http = filterContext.HttpContext;
                var user = new SystemUserModel(http.User);
                var descriptor = filterContext.ActionDescriptor;
                var entry = new AuditEntry
                {
                    CurrentUserId = user.Profile?.UserId,
                    CurrentUserBankId = user.Profile?.BankId,
                    SessionId = user.SessionId,
                    AuditLogSessionId = user.AuditId,
                    RequestIp = http.Request.UserHostAddress,
                    UserName = user.Profile?.UserName ?? http.User?.Identity?.Name,
                    Controller = descriptor.ControllerDescriptor.ControllerName,
                    Action = descriptor.ActionName,
                    Url = http.Request.RawUrl,
                    HttpMethod = http.Request.HttpMethod,
                    Parameters = JsonConvert.SerializeObject(http.Request.Form.AllKeys.Where(k => k != null && !k.ToLowerInvariant().Contains("password"))
                        .ToDictionary(k => k, k => http.Request.Form[k])),
                    AuditingLevel = ToNumber(AuditingLevel),
                    OperationType = ToNumber(OperationType),
                    Succeeded = filterContext.Exception == null || filterContext.ExceptionHandled,
                    Date = DateTime.Now
                };
                CommunicationHelper.LogManagementHelper.Instance.LogAudit(entry);
            }
            catch (Exception e)
            {
                // The audit log must not break the page the user asked for.
                Trace.TraceError("Audit log not written: " + e);
            }
        }

        private static int ToNumber(object value)
        {
            return value == null ? 0 : Convert.ToInt32(value);
        }
    }
}
