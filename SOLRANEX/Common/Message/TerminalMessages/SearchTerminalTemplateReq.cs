/*
 * Search filter for terminal templates by bank, terminal type and aggregator, each of which is
 * nullable and may be left null.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchTerminalTemplateReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public int? TerminalTypeId { get; set; }

        [DataMember]
        public long? AggregatorId { get; set; }
    }
}
