/*
 * Search request for the detail rows of one bulk approval master, with nullable status and record
 * validity filters.
 */
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchBulkApprovalDetailsReq : SearchRequestBase
    {
        [DataMember]
        public long BulkApprovalMasterId { get; set; }

        [DataMember]
        public int? Status { get; set; }

        [DataMember]
        public bool? ValidRecord { get; set; }
    }
}
