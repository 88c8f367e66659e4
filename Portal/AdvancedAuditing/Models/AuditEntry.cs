using Common.Message.AuditLogMessagess;

namespace AdvancedAuditing.Models
{
    /// <summary>One entry of the audit log as the Audit attribute sends it to the Cube (Log/LogAudit).</summary>
    public class AuditEntry : LogAuditReq
    {
    }
}
