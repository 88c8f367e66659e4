/*
 * Search request naming the wanted approval batches in one Ids string.
 */
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchBulkBatchDetailsReq : SearchRequestBase
    {
        [DataMember]
        public string Ids { get; set; }
    }
}
