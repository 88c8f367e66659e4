/*
 * Request contract to save a paper-roll inventory item together with a quantity change, a history
 * reason, a transaction type string and the acting user's id.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveInventoryPaperRollReq : TransformRequestBase
    {
        /// <summary>
        /// A plain int, so it can carry negative values; if the member is absent it deserializes as
        /// 0.
        /// </summary>
        [DataMember]
        public int AddedDeductedQty { get; set; }

        [DataMember]
        public string HistoryReason { get; set; }

        [DataMember]
        public InventoryItemsPaperRoll InventPaperRoll { get; set; }

        [DataMember]
        public string TrxType { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
