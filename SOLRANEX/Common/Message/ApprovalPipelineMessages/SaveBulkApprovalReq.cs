/*
 * Request that sets the status of a bulk approval master chosen by id, with a reject reason text
 * and an IsFromWorkProcess flag.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SaveBulkApprovalReq : TransformRequestBase
    {
        [DataMember]
        public long BulkApprovalMasterId { get; set; }

        [DataMember]
        public int BulkStatus { get; set; }

        [DataMember]
        public string RejectReason { get; set; }

        [DataMember]
        public bool IsFromWorkProcess { get; set; }
    }
}
