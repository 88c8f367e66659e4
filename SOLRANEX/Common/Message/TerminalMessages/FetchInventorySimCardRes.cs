/*
 * Response carrying the requested SIM card as one FetchInventorySimCardItem in InventSimCard.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchInventorySimCardRes : TransformResponseBase
    {
        [DataMember]
        public FetchInventorySimCardItem InventSimCard { get; set; }
    }
}
