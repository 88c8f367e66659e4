/*
 * Searches bulk dispute masters by id and by bank, both plain longs, with an optional status.
 */
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchBulkDisputeMasterReq : SearchRequestBase
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int? Status { get; set; }
    }
}
