/*
 * Request for a terminal file, keyed by ConfigId, NodeId and TemplateId, with a nullable FileId.
 * The int keys stay 0 when unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchTerminalFileReq : TransformRequestBase
    {
        [DataMember]
        public int ConfigId { get; set; }

        [DataMember]
        public long? FileId { get; set; }

        [DataMember]
        public int NodeId { get; set; }

        [DataMember]
        public int TemplateId { get; set; }
    }
}
