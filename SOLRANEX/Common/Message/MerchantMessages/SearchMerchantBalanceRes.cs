/*
 * Response holding MerchantBalance entities; the negative balance search returns the same list
 * type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantBalanceRes : TransformResponseBase
    {
        [DataMember]
        public List<MerchantBalance> MerchantBalances { get; set; }
    }
}
