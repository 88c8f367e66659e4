/*
 * Response carrying one InventoryItemsPaperRoll entity, in InventPaperRoll, for the requested
 * inventory id.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchInventoryPaperRollRes : TransformResponseBase
    {
        [DataMember]
        public InventoryItemsPaperRoll InventPaperRoll { get; set; }
    }
}
