/*
 * Response listing the terminal templates found by a template search, each as a
 * SearchTerminalTemplate record.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchTerminalTemplateRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchTerminalTemplate> TerminalTemplates { get; set; }
    }
}
