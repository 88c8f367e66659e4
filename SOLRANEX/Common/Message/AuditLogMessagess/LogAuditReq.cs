/*
 * Carries one audit entry: who called which controller and action at what URL and HTTP method,
 * with what parameters, at which auditing level and operation type, whether it succeeded and when.
 */
using System;
using System.Runtime.Serialization;
using Framework.Definitions;

namespace Common.Message.AuditLogMessagess
{
    /// <summary>One entry of the audit log as the portal's Audit attribute sends it to the Cube (Log/LogAudit).</summary>
    [DataContract]
    public class LogAuditReq : RequestBase
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Controller { get; set; }

        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string HttpMethod { get; set; }

        /// <summary>
        /// Parameters travel as a single string, so any structure in them must be encoded by the
        /// sender.
        /// </summary>
        [DataMember]
        public string Parameters { get; set; }

        [DataMember]
        public int AuditingLevel { get; set; }

        [DataMember]
        public int OperationType { get; set; }

        [DataMember]
        public bool Succeeded { get; set; }

        [DataMember]
        public DateTime Date { get; set; }
    }
}
