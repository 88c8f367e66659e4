/*
 * Response listing refund stage rows as MomoPayRefundTransactionDetailsViewModel entries, a plain
 * class without DataContract attributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchMomoPayRefundTransactionDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<MomoPayRefundTransactionDetailsViewModel> MomoPayRefundTxnDetails { get; set; }
    }
}
