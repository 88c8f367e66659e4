/*
 * Request contract carrying one inventory terminal entity to save and the id of the user making
 * the change; an absent UserId arrives as 0.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveInventoryTerminalReq : TransformRequestBase
    {
        [DataMember]
        public InventoryTerminal InventoryTerminal { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
