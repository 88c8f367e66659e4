/*
 * Settles a merchant with OVA, carrying merchant and terminal, balance and debt, the transaction
 * and optional master id, the bank, and a list of MomoPayTransferAfterDeliveryStatus entries.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]

    public class SettleMerchantWithOVAReq : TransformRequestBase
    {
        [DataMember]
        public int MerchantRefId { get; set; }

        [DataMember]
        public int TerminalNodeId { get; set; }

        /// <summary>
        /// Null unless the sender assigns it.
        /// </summary>
        [DataMember]
        public List<MomoPayTransferAfterDeliveryStatus> MerchantTransferNonSettleRequests { get; set; }

        /// <summary>
        /// Balance and debt are separate longs, and nothing here combines them.
        /// </summary>
        [DataMember]
        public long MerchantBalance { get; set; }

        [DataMember]
        public long MerchantDebt { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long? MasterTransactionId { get; set; }

        [DataMember]
        public long BankId { get; set; }
    }
}
