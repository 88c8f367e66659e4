/*
 * Request for audit action log entries of one audit log or session, bounded by action dates and
 * tied to a user name and requestor role type.
 */
using System;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class FetchAuditLogReq : TransformRequestBase
    {
        [DataMember]
        public int AuditLogId { get; set; }

        [DataMember]
        public string AuditSessionId { get; set; }

        [DataMember]
        public DateTime? MaxActionDate { get; set; }

        /// <summary>
        /// MinActionDate is not nullable while MaxActionDate is, so an unset minimum arrives as
        /// DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime MinActionDate { get; set; }

        [DataMember]
        public string RequestorRoleType { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }
}
