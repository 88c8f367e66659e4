/*
 * Response listing the updated terminals as TerminalNodesModel entries, with a fully qualified
 * list type.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class AssignTerminalsToTemplateRes : TransformResponseBase
    {
        [DataMember]
        public System.Collections.Generic.List<TerminalNodesModel> UpdatedTerminals { get; set; }
    }
}
