/*
 * Request for saving a bulk approval master with its details: the approval ids as strings, an
 * approval count kept apart from that list, the bulk status to set and an IsQueued flag.
 */
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SaveBulkApprovalMasterDetailsReq : TransformRequestBase
    {
        [DataMember]
        public List<string> ApprovalIds { get; set; }

        [DataMember]
        public int ApprovalCount { get; set; }

        [DataMember]
        public int BulkApprovalStatus { get; set; }

        [DataMember]
        public bool IsQueued { get; set; }
    }
}
