/*
 * Request to validate an acquirer terminal id string together with a bank id and a node id; the
 * ids arrive as 0 when absent.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class ValidateAcquirerTerminalIdReq : TransformRequestBase
    {
        [DataMember]
        public string AcquirerTerminalId { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int NodeId { get; set; }
    }
}
