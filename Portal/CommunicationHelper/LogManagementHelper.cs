// The Cube's Log operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Log service (POST {CubeServerUrl}/Log/{Action}).</summary>
    public partial class LogManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Built once when the type is first used. Every caller shares this one object through
        /// Instance.
        /// </summary>
        private static readonly LogManagementHelper instance = new LogManagementHelper();

        public static LogManagementHelper Instance => instance;

        /// <summary>
        /// The request type comes from the communication-log messages and the response type from
        /// the audit-log messages. Both are passed as they stand to the CommunicationLogSearchPWMS
        /// action.
        /// </summary>
        public Common.Message.AuditLogMessagess.CommunicationLogSearchPWMSRes CommunicationLogSearchPWMS(Common.Message.CommnuicationLogMessages.CommunicationLogSearchPWMSReq request)
        {
            return Post<Common.Message.AuditLogMessagess.CommunicationLogSearchPWMSRes>(Services.Log, LogActions.CommunicationLogSearchPWMS, request);
        }

        /// <summary>
        /// The method name and the action differ: this search goes out as
        /// LogActions.SearchSystemAudit. The action constant, not the method name, picks the Cube
        /// operation.
        /// </summary>
        public Common.Message.AuditLogMessagess.SearchAuditLogRes DoAuditsSearch(Common.Message.AuditLogMessagess.SearchAuditLogReq request)
        {
            return Post<Common.Message.AuditLogMessagess.SearchAuditLogRes>(Services.Log, LogActions.SearchSystemAudit, request);
        }

        public Common.Message.AuditLogMessagess.FetchAuditLogRes FetchAuditActions(Common.Message.AuditLogMessagess.FetchAuditLogReq request)
        {
            return Post<Common.Message.AuditLogMessagess.FetchAuditLogRes>(Services.Log, LogActions.FetchAuditActions, request);
        }

        /// <summary>
        /// This is sent as FetchAllExceptionLog. The request type lives in the exception-log
        /// messages, while the response is an audit-log message type.
        /// </summary>
        public Common.Message.AuditLogMessagess.FetchAllExceptionLogRes GetAllExceptionLog(Common.Message.ExecptionLogMessages.FetchAllExceptionLogReq request)
        {
            return Post<Common.Message.AuditLogMessagess.FetchAllExceptionLogRes>(Services.Log, LogActions.FetchAllExceptionLog, request);
        }

        public Common.Message.AuditLogMessagess.SearchAuditDetailsLogRes SearchAuditDetailsLog(Common.Message.AuditLogMessagess.SearchAuditDetailsLogReq request)
        {
            return Post<Common.Message.AuditLogMessagess.SearchAuditDetailsLogRes>(Services.Log, LogActions.SearchAuditDetailsLog, request);
        }

        /// <summary>
        /// SearchExceptionLog and SearchExceptionLogPWMS take and return the same types. Only the
        /// LogActions value tells the Cube which of the two searches to run.
        /// </summary>
        public Common.Message.AuditLogMessagess.SearchExceptionLogRes SearchExceptionLog(Common.Message.CommnuicationLogMessages.SearchExceptionLogReq request)
        {
            return Post<Common.Message.AuditLogMessagess.SearchExceptionLogRes>(Services.Log, LogActions.SearchExceptionLog, request);
        }

        public Common.Message.AuditLogMessagess.SearchExceptionLogRes SearchExceptionLogPWMS(Common.Message.CommnuicationLogMessages.SearchExceptionLogReq request)
        {
            return Post<Common.Message.AuditLogMessagess.SearchExceptionLogRes>(Services.Log, LogActions.SearchExceptionLogPWMS, request);
        }
    }
}
