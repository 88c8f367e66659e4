/*
 * Response holding the found merchants as SearchMerchantGrid rows, a grid type rather than the
 * Merchant entity the save requests carry.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchMerchantGrid> Merchants { get; set; }
    }
}
