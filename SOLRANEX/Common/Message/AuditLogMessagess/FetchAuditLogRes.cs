/*
 * Response with the audit action log entries and the bank id of the user, which may be null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class FetchAuditLogRes : TransformResponseBase
    {
        [DataMember]
        public List<AuditactionLog> AuditActionLogs { get; set; }

        [DataMember]
        public long? UserBankId { get; set; }
    }
}
