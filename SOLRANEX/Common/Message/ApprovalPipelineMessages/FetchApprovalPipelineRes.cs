/*
 * Response describing one approval pipeline for display: the pipeline entity, its maker's full
 * name, its data audit entries, a lock flag for pipeline approval and a destination string.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class FetchApprovalPipelineRes : TransformResponseBase
    {
        [DataMember]
        public ApprovalPipeline Pipeline { get; set; }

        /// <summary>
        /// Nullable, so a pipeline can come back without a child id.
        /// </summary>
        [DataMember]
        public long? ChildId { get; set; }

        [DataMember]
        public string MakerFullName { get; set; }

        [DataMember]
        public List<DataAudit> DataAuditList { get; set; }

        [DataMember]
        public bool IsLockForPipelineApproval { get; set; }

        [DataMember]
        public string Destination { get; set; }
    }
}
