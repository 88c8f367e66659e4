/*
 * Response returning the id of the saved approval pipeline as a long.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SaveApprovalPipelineRes : TransformResponseBase
    {
        [DataMember]
        public long PipelineId { get; set; }
    }
}
