/*
 * Request that names one paper roll inventory item by its InventoryId to be fetched.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchInventoryPaperRollReq : TransformRequestBase
    {
        [DataMember]
        public long InventoryId { get; set; }
    }
}
