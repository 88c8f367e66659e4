/*
 * Search request for the history of one paper-roll inventory item, identified by its long id.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryPaperRollHistoryReq : SearchRequestBase
    {
        [DataMember]
        public long InventoryPaperRollId { get; set; }
    }
}
