/*
 * Response listing the SearchInventoryPaperRoll rows of a paper-roll inventory search.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryPaperRollRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchInventoryPaperRoll> InventoryPaperRolls { get; set; }
    }
}
