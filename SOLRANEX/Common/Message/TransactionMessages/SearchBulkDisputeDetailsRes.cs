/*
 * Returns the detail rows of a bulk dispute search together with their master record, so one
 * response carries both levels.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchBulkDisputeDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkDisputeDetailsModel> BulkDisputeDetails { get; set; }

        [DataMember]
        public BulkDisputeMaster BulkDisputeMaster { get; set; }
    }
}
