/*
 * Search filter for paper-roll inventory by an optional bank id and a location string.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryPaperRollReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public string Location { get; set; }
    }
}
