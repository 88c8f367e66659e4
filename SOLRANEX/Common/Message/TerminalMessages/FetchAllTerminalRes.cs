/*
 * Response returning the matched terminals as full Terminal entities rather than as search rows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchAllTerminalRes : TransformResponseBase
    {
        [DataMember]
        public List<Terminal> Terminals { get; set; }
    }
}
