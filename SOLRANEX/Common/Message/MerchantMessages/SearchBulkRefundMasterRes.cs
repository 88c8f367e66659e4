/*
 * Response holding the found bulk refund masters as a list of BulkRefundMasterModel.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkRefundMasterRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkRefundMasterModel> BulkRefundMasters { get; set; }
    }
}
