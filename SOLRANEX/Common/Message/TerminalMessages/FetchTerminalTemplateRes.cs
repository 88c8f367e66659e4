/*
 * Response carrying the TerminalTemplate, its terminal type's name and its assigned terminals as
 * TerminalAssignedTemplate entries, which the request can ask to include.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchTerminalTemplateRes : TransformResponseBase
    {
        [DataMember]
        public List<TerminalAssignedTemplate> AssignedTerminals { get; set; }

        [DataMember]
        public TerminalTemplate Template { get; set; }

        [DataMember]
        public string TerminalTypeName { get; set; }
    }
}
