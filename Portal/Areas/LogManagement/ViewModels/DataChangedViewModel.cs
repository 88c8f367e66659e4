/*
 * Holds the audit ids, the action value, the optional action and operation types, the session id,
 * and the DataAudit rows for a changed-data view. Unlike the search models, it has no base class.
 */
using Common.Message.ApprovalPipelineMessages;
using Common.DbPropertyLayer;
using System.Collections.Generic;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class DataChangedViewModel
    {
        public int AuditId { get; set; }

        public int AuditLogId { get; set; }

        public string ActionValue { get; set; }

        public int? ActionType { get; set; }

        public int? OperationType { get; set; }

        public string SessionId { get; set; }

        public List<DataAudit> DataResult { get; set; }
    }
}
