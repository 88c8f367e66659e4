/*
 * Request for one approval pipeline by its id, with a bank id sent alongside.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class FetchApprovalPipelineReq : TransformRequestBase
    {
        [DataMember]
        public long PipelineId { get; set; }

        [DataMember]
        public long BankId { get; set; }
    }
}
