/*
 * Response listing SIM-card inventory rows as SearchInventorySimCard records, on top of what
 * TransformResponseBase carries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventorySimCardRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchInventorySimCard> InventorySimCards { get; set; }
    }
}
