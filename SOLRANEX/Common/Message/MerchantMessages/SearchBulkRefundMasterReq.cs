/*
 * Search request for bulk refund masters by id, bank and an optional status code.
 */
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkRefundMasterReq : SearchRequestBase
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int? Status { get; set; }
    }
}
