/*
 * Plain class, without serialization attributes, for one row of a communication log search. It
 * holds the internal and external request and response texts, the merchant and terminal ids, an
 * optional transaction log id and the total row count.
 */
using System;

namespace Common.Message.TahweelMessages
{
    public class CommunicationLogPwmsSearch
    {
        public long Id { get; set; }
        public string ServiceName { get; set; }
        public int TotalCount { get; set; }
        public string ExternalRequest { get; set; }
        public string ExternalResponse { get; set; }
        public DateTime? InsertionDate { get; set; }
        public string InternalRequest { get; set; }
        public string InternalResponse { get; set; }
        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public long? TransactionLogId { get; set; }
    }
}
