/*
 * Response carrying the matching rows as a list of BulkMerchantDetailsModel together with a single
 * BulkMerchantMaster entity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkMerchantDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkMerchantDetailsModel> BulkMerchantDetails { get; set; }

        [DataMember]
        public BulkMerchantMaster BulkMerchantMaster { get; set; }
    }
}
