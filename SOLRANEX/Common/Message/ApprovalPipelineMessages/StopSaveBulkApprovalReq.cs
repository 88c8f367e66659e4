/*
 * Request to stop the saving of a bulk approval master, named by its id.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class StopSaveBulkApprovalReq : TransformRequestBase
    {
        [DataMember]
        public long BulkApprovalMasterId { get; set; }
    }
}
