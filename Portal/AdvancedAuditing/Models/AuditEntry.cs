using System;
using Framework.Definitions;

namespace AdvancedAuditing.Models
{
    /// <summary>One entry of the audit log as the Audit attribute sends it to the Cube (Log/LogAudit).</summary>
    public class AuditEntry : RequestBase
    {
        public string UserName { get; set; }

        public string Controller { get; set; }

        public string Action { get; set; }

        public string Url { get; set; }

        public string HttpMethod { get; set; }

        public string Parameters { get; set; }

        public int AuditingLevel { get; set; }

        public int OperationType { get; set; }

        public bool Succeeded { get; set; }

        public DateTime Date { get; set; }
    }
}
