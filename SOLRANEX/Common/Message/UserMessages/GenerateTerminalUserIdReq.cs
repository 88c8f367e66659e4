/*
 * Asks for a generated user id for a terminal node, given by the nullable TerminalNodeId.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class GenerateTerminalUserIdReq : TransformRequestBase
    {
        [DataMember]
        public int? TerminalNodeId { get; set; }
    }
}
