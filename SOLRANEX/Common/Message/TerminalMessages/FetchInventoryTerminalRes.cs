/*
 * Response carrying one InventoryTerminal entity, the same type that FetchAllInventoryTerminalRes
 * returns as a list.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchInventoryTerminalRes : TransformResponseBase
    {
        [DataMember]
        public InventoryTerminal InventoryTerminal { get; set; }
    }
}
