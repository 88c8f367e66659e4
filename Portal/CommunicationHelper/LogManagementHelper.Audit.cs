using AdvancedAuditing.Models;
using CTMS.Constants;
using Framework.Definitions;

namespace CommunicationHelper
{
    public partial class LogManagementHelper
    {
        /// <summary>Writes an entry of the audit log (Log/LogAudit).</summary>
        public ResponseBase LogAudit(AuditEntry entry)
        {
            return Post<ResponseBase>(Services.Log, LogActions.LogAudit, entry);
        }
    }
}
