/*
 * Response holding the history entries of a paper-roll inventory item as
 * SearchInventoryPaperRollHistory records; a null list and an empty list serialize differently.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryPaperRollHistoryRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchInventoryPaperRollHistory> InventoryPaperRollHistoryList { get; set; }
    }
}
