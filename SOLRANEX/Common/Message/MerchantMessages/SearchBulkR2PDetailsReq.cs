/*
 * Search request over the rows of one bulk R2P master, filtered by merchant, receiver id, status
 * and validity.
 */
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchBulkR2PDetailsReq : SearchRequestBase
    {
        [DataMember]
        public long BulkR2PMasterId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public string ReceiverId { get; set; }

        [DataMember]
        public int? Status { get; set; }

        /// <summary>
        /// A plain bool, so it is sent as false unless set and cannot be left out.
        /// </summary>
        [DataMember]
        public bool ValidRecord { get; set; }
    }
}
