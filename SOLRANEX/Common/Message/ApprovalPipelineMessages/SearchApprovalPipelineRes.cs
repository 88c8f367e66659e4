/*
 * Response for an approval pipeline search: the matching rows and a separate list of ids of
 * pipelines that are waiting.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchApprovalPipelineRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchApprovalPipeline> ApprovalPipelines { get; set; }

        [DataMember]
        public List<SearchApprovalPipelineId> ApprovalPipelinesWaitingIds { get; set; }
    }
}
