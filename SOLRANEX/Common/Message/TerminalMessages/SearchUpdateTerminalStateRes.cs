/*
 * Response listing terminal state rows, with separate integer counts of updated and not-updated
 * terminals that the contract sends independently of the list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchUpdateTerminalStateRes : TransformResponseBase
    {
        [DataMember]
        public int NotUpdatedCount { get; set; }

        [DataMember]
        public List<SearchUpdateTerminalState> Terminals { get; set; }

        [DataMember]
        public int UpdatedCount { get; set; }
    }
}
