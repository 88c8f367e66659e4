/*
 * Request that sends a whole bulk file as one FileContent string, together with the BankId it
 * belongs to.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveBulkInventoryTerminalReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string FileContent { get; set; }
    }
}
