/*
 * Answer with two separate lists, the Merchant records and the MerchantMDR rows, each serialized
 * as its own data member.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchAllMerchantRes : TransformResponseBase
    {
        [DataMember]
        public List<MerchantMDR> MerchantMDRListData { get; set; }

        [DataMember]
        public List<Merchant> Merchants { get; set; }
    }
}
