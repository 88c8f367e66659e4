/*
 * Response carrying the history of an inventory terminal as a list of
 * SearchInventoryTerminalHistory entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryTerminalHistoryRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchInventoryTerminalHistory> InventoryTerminalHistory { get; set; }
    }
}
