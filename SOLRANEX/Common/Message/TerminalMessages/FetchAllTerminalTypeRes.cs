/*
 * Response listing TerminalType entities, with the list and element types named fully qualified
 * rather than through using directives.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchAllTerminalTypeRes : TransformResponseBase
    {
        [DataMember]
        public System.Collections.Generic.List<Common.DbPropertyLayer.TerminalType> TerminalTypes { get; set; }
    }
}
