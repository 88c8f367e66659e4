/*
 * Response holding the found batches as SearchMerchantBatch rows, not the TerminalMerchantBatch
 * entity the save request takes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantBatchsRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchMerchantBatch> MerchantBatchs { get; set; }
    }
}
