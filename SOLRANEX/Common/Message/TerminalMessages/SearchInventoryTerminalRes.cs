/*
 * Response for an inventory terminal search: the matching rows plus four integer totals by state
 * (active, in maintenance, stock, terminated or lost).
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryTerminalRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchInventoryTerminal> InventoryTerminals { get; set; }

        /// <summary>
        /// The totals are separate members sent alongside the list; nothing in this contract ties
        /// them to the list's length.
        /// </summary>
        [DataMember]
        public int TotalActive { get; set; }

        [DataMember]
        public int TotalInMaintainence { get; set; }

        [DataMember]
        public int TotalStock { get; set; }

        [DataMember]
        public int TotalTerminatedLost { get; set; }
    }
}
