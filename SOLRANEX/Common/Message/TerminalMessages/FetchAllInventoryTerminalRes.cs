/*
 * Response listing InventoryTerminal entities, with the list and element types written fully
 * qualified instead of imported.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchAllInventoryTerminalRes : TransformResponseBase
    {
        [DataMember]
        public System.Collections.Generic.List<Common.DbPropertyLayer.InventoryTerminal> InventoryTerminals { get; set; }
    }
}
