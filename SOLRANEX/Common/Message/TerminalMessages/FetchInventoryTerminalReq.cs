/*
 * Request that names one inventory terminal by Id; the response returns that InventoryTerminal.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchInventoryTerminalReq : TransformRequestBase
    {
        [DataMember]
        public long Id { get; set; }
    }
}
