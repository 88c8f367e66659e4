/*
 * Search request for audit logs by user name, a nullable bank id, nullable start and end dates,
 * and requestor role type.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class SearchAuditLogReq : SearchRequestBase
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public string RequestorRoleType { get; set; }
    }
}
