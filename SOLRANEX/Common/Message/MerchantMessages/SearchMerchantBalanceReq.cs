/*
 * Search request filtered by a single MerchantRefId, with paging from SearchRequestBase.
 */
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantBalanceReq : SearchRequestBase
    {
        [DataMember]
        public long MerchantRefId { get; set; }
    }
}
