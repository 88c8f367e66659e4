/*
 * Ticket search request. Each nullable field can be left null to mark it as not given. IsAll is a
 * plain bool, so it is always sent and defaults to false. TicketNumber and RequestFromUserType are
 * strings, so they stay null unless set.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.SupportTicketMessages
{
    [DataContract]
    public class SearchSupportTicketReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public bool IsAll { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public int? ServerityType { get; set; }

        /// <summary>
        /// DateFrom and DateTo are separate nullable values, so either one can be given without the
        /// other.
        /// </summary>
        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public string TicketNumber { get; set; }

        [DataMember]
        public long? TerminalNodeId { get; set; }

        [DataMember]
        public int? ProblemTypeId { get; set; }

        [DataMember]
        public int? OpenDurationValue { get; set; }

        [DataMember]
        public int? OpenDurationType { get; set; }

        [DataMember]
        public long? CreatorId { get; set; }

        [DataMember]
        public string RequestFromUserType { get; set; }
    }
}
