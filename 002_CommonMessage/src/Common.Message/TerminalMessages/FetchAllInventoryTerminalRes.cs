using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchAllInventoryTerminalRes : TransformResponseBase
    {
        [DataMember]
        public string InventoryTerminals { get; set; }
    }
}
