/*
 * Search request filtered by bank and merchant ref id, both non-nullable longs.
 */
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantNegativeBalanceReq : SearchRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }
    }
}
