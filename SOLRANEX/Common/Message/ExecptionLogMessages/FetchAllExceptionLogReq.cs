/*
 * Asks for exception log entries; CommunicationogId is nullable, so a request may name no
 * communication log.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.ExecptionLogMessages
{
    [DataContract]
    public class FetchAllExceptionLogReq : TransformRequestBase
    {
        [DataMember]
        public long? CommunicationogId { get; set; }
    }
}
