using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveInventorySimCardReq : TransformRequestBase
    {
        [DataMember]
        public string InventSimCard { get; set; }
    }
}
