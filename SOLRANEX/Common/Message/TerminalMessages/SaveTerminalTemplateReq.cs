/*
 * Request contract carrying a single TerminalTemplate entity to save, with nothing beyond what
 * TransformRequestBase adds.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveTerminalTemplateReq : TransformRequestBase
    {
        [DataMember]
        public TerminalTemplate Template { get; set; }
    }
}
