/*
 * Response with the matching BulkRefundDetails rows, one BulkRefundMaster entity and the expected
 * execution time as a string, the same shape as the R2P details response.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkRefundDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkRefundDetails> BulkRefundDetails { get; set; }

        [DataMember]
        public BulkRefundMaster BulkRefundMaster { get; set; }

        [DataMember]
        public string ExepectedExecutionTime { get; set; }
    }
}
