/*
 * Response holding the found bulk merchant masters as a list of BulkMerchantMasterModel.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkMerchantMasterRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkMerchantMasterModel> BulkMerchantMasters { get; set; }
    }
}
