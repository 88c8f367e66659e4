/*
 * Search request for bulk approval masters, with a nullable id and a nullable status.
 */
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchBulkApprovalMasterReq : SearchRequestBase
    {
        [DataMember]
        public long? Id { get; set; }

        [DataMember]
        public int? Status { get; set; }
    }
}
