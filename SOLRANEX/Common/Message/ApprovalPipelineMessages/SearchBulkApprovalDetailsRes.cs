/*
 * Response carrying a bulk approval master together with its detail rows, each row also holding
 * the search's total row count.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.ApprovalPipelineMessages
{
    [DataContract]
    public class SearchBulkApprovalDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkApprovalDetailsModel> BulkApprovalDetails { get; set; }

        [DataMember]
        public BulkApprovalMaster BulkApprovalMaster { get; set; }
    }
}
