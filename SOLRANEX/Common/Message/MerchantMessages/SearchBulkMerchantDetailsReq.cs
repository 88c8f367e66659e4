/*
 * Search request over the rows of one bulk merchant master, filtered by bank, merchant name,
 * status and record validity.
 */
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkMerchantDetailsReq : SearchRequestBase
    {
        [DataMember]
        public long BulkMerchantMasterId { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public int? Status { get; set; }

        /// <summary>
        /// Nullable here, while the R2P details request uses a plain bool.
        /// </summary>
        [DataMember]
        public bool? ValidRecord { get; set; }
    }
}
