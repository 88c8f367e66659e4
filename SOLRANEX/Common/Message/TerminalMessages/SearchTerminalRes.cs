/*
 * Response listing the SearchTerminalGrid rows of a terminal search.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchTerminalRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchTerminalGrid> TerminalsGrid { get; set; }
    }
}
