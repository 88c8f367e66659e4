/*
 * Search request for the terminals of one terminal template, optionally narrowed by a nullable
 * updated flag.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchUpdateTerminalStateReq : SearchRequestBase
    {
        [DataMember]
        public long TerminalTemplateId { get; set; }

        [DataMember]
        public bool? IsUpdated { get; set; }
    }
}
