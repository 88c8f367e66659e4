/*
 * Response for an approval batch detail search: the batch header, its detail rows, the transaction
 * ids packed into one string and a DecimalFraction value.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchApprovalBatchDetailRes : TransformResponseBase
    {
        [DataMember]
        public ApprovalBatch ApprovalBatch { get; set; }

        [DataMember]
        public List<SearchApprovalBatchDetail> ApprovalBatchDetail { get; set; }

        [DataMember]
        public string TxnIdsList { get; set; }

        [DataMember]
        public int DecimalFraction { get; set; }
    }
}
