/*
 * Search filter for bulk terminal masters by id, bank and optional status; the non-nullable Id and
 * BankId arrive as 0 when absent.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchBulkTerminalMasterReq : SearchRequestBase
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int? Status { get; set; }
    }
}
