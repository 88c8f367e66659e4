/*
 * Search request for audit detail entries, filtered by user name, bank, IP address, session and
 * audit log ids, date range, destination, requesting user type, action and operation type lists,
 * and approval maker and checker ids.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class SearchAuditDetailsLogReq : SearchRequestBase
    {
        [DataMember]
        public string ActionTypeList { get; set; }

        /// <summary>
        /// The int ids are not nullable, so an unset one arrives as 0 rather than null, unlike
        /// BankId and the two dates.
        /// </summary>
        [DataMember]
        public int ApprovalCheckerId { get; set; }

        [DataMember]
        public int ApprovalMakerId { get; set; }

        [DataMember]
        public int AuditLogId { get; set; }

        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public string Destination { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public string OperationTypeList { get; set; }

        [DataMember]
        public string RequestFromUserType { get; set; }

        [DataMember]
        public int SessionAuditId { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }
}
