/*
 * Request for a template by TemplateId. IncludeAssignedTerminals is nullable, so it can be left
 * unset rather than false.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchTerminalTemplateReq : TransformRequestBase
    {
        [DataMember]
        public bool? IncludeAssignedTerminals { get; set; }

        [DataMember]
        public long TemplateId { get; set; }
    }
}
