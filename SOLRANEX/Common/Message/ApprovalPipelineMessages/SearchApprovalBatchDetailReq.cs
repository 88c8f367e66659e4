/*
 * Search request for the details of one approval batch chosen by BatchId, with nullable
 * transaction, merchant reference and terminal node filters.
 */
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchApprovalBatchDetailReq : SearchRequestBase
    {
        [DataMember]
        public int BatchId { get; set; }

        [DataMember]
        public long? TxnId { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public long? TerminalNodeId { get; set; }
    }
}
