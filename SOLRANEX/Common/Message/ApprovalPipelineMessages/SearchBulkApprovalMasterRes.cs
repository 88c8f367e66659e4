/*
 * Response listing bulk approval master rows, each carrying the search's total row count.
 */
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchBulkApprovalMasterRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkApprovalMasterModel> BulkApprovalMasters { get; set; }
    }
}
