/*
 * Carries a request to save an approval batch: a settle flag, an optional parent id, and the
 * transactions as one string.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SaveApprovalBatchReq : TransformRequestBase
    {
        [DataMember]
        public bool IsSettle { get; set; }

        [DataMember]
        public long? ParentId { get; set; }

        [DataMember]
        public string TxnList { get; set; }
    }
}
