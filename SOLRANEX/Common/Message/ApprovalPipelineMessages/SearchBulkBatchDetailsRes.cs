/*
 * Response listing the selected approval batches as BulkBatchDetailsModel rows, held in the
 * BulkApprovalDetails property.
 */
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchBulkBatchDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkBatchDetailsModel> BulkApprovalDetails { get; set; }
    }
}
