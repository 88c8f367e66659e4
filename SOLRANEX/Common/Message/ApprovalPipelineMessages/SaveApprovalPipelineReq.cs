/*
 * Request to save an approval pipeline entity, together with an IsQueued flag passed to the
 * handler.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SaveApprovalPipelineReq : TransformRequestBase
    {
        [DataMember]
        public ApprovalPipeline Pipeline { get; set; }

        [DataMember]
        public bool IsQueued { get; set; }
    }
}
