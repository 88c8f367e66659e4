/*
 * Search filter for the rows of one bulk terminal upload, on top of SearchRequestBase; the
 * nullable status and valid-record members can be left null, unlike the long ids, which arrive as
 * 0 when absent.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchBulkTerminalDetailsReq : SearchRequestBase
    {
        [DataMember]
        public long BulkTerminalMasterId { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string TerminalName { get; set; }

        [DataMember]
        public int? Status { get; set; }

        [DataMember]
        public bool? ValidRecord { get; set; }
    }
}
