/*
 * Response for a configuration history search; each SearchConfigHistory element in the list is one
 * entry of the returned history.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchConfigHistoryRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchConfigHistory> ChangeActions { get; set; }
    }
}
