/*
 * Request contract carrying one SIM-card inventory entity to save; the property type is written
 * with its namespace even though that namespace is also imported.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveInventorySimCardReq : TransformRequestBase
    {
        [DataMember]
        public Common.DbPropertyLayer.InventorySimCard InventSimCard { get; set; }
    }
}
