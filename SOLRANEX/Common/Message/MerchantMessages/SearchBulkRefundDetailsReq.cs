/*
 * Search request over the rows of one bulk refund master, filtered by system reference and an
 * optional status.
 */
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkRefundDetailsReq : SearchRequestBase
    {
        [DataMember]
        public long BulkRefundMasterId { get; set; }

        [DataMember]
        public string SystemReference { get; set; }

        [DataMember]
        public int? Status { get; set; }
    }
}
