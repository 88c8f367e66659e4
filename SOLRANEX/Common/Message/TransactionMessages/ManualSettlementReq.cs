/*
 * Approval or rejection of manual settlement batches: an integer approval status, the batch ids
 * packed into one string, and a reject reason.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class ManualSettlementReq : TransformRequestBase
    {
        [DataMember]
        public int ApprovalStatus { get; set; }

        [DataMember]
        public string BatchIdsList { get; set; }

        [DataMember]
        public string RejectReason { get; set; }
    }
}
