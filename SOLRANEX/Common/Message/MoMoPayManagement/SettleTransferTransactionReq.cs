using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    /// <summary>
    /// Settles the MoMo transfers held for a merchant (its not settled transactions) and sends the delivery, logistic and commission shares on.
    /// </summary>
    [DataContract]
    public class SettleTransferTransactionReq : TransformRequestBase
    {
        [DataMember]
        public int MerchantRefId { get; set; }

        [DataMember]
        public int TerminalNodeId { get; set; }

        /// <summary>
        /// Only the listed transfers are in the request. A sender that leaves the list out gives
        /// null after deserialization, so check for it before iterating.
        /// </summary>
        [DataMember]
        public List<MomoPayTransferAfterDeliveryStatus> MerchantTransferNonSettleRequests { get; set; }
    }
}
