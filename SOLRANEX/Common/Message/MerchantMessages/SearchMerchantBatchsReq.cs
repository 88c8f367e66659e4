/*
 * Search request for merchant batches by bank, batch id, merchant and node; every filter is
 * non-nullable and defaults to 0.
 */
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantBatchsReq : SearchRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public decimal BatchId { get; set; }

        [DataMember]
        public int MerchantRefId { get; set; }

        [DataMember]
        public int NodeId { get; set; }
    }
}
