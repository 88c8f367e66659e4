/*
 * Returns the matching bulk dispute masters as a list of BulkDisputeMasterModel rows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchBulkDisputeMasterRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkDisputeMasterModel> BulkDisputeMasters { get; set; }
    }
}
