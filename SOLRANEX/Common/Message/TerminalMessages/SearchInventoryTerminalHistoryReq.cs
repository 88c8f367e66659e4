/*
 * Search request for the history of one inventory terminal, given by its id.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryTerminalHistoryReq : SearchRequestBase
    {
        [DataMember]
        public long InventoryId { get; set; }
    }
}
