/*
 * Searches the detail rows of one bulk dispute master, narrowed by merchant, status and approved
 * status, all three of which are nullable.
 */
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchBulkDisputeDetailsReq : SearchRequestBase
    {
        [DataMember]
        public long BulkDisputeMasterId { get; set; }

        [DataMember]
        public int? MerchantRefId { get; set; }

        [DataMember]
        public int? Status { get; set; }

        [DataMember]
        public int? ApprovedStatus { get; set; }
    }
}
