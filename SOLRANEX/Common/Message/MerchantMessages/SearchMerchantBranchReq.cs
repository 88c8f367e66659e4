/*
 * Search request for merchant branches by name, code, merchant, bank, aggregator and deletion
 * flag. Every filter is nullable or a reference type, so each can be left unset.
 */
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantBranchReq : SearchRequestBase
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public long? AggregatorId { get; set; }

        [DataMember]
        public bool? IsDeleted { get; set; }
    }
}
