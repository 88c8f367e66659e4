/*
 * Response for an approval batch search: the matching batch rows, a separate list of ids of
 * batches that are waiting, and a DecimalFraction value.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchApprovalBatchRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchApprovalBatch> ApprovalBatch { get; set; }

        [DataMember]
        public List<SearchApprovalBatchId> ApprovalBatchWaitingIds { get; set; }

        [DataMember]
        public int DecimalFraction { get; set; }
    }
}
