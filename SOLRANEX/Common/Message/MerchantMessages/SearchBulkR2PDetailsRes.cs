/*
 * Response with the matching BulkR2PDetailsSearch rows, one BulkR2PMaster entity and an expected
 * execution time passed as a string, not a date.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkR2PDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkR2PDetailsSearch> BulkR2PDetails { get; set; }

        [DataMember]
        public BulkR2PMaster BulkR2PMaster { get; set; }

        [DataMember]
        public string ExepectedExecutionTime { get; set; }
    }
}
