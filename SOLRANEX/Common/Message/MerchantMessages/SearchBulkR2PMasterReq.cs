/*
 * Search request for bulk R2P masters by id, merchant ref id and an optional status.
 */
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkR2PMasterReq : SearchRequestBase
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public int? Status { get; set; }
    }
}
