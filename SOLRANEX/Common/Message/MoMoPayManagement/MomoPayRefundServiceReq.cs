/*
 * Requests a refund through the refund service, carrying an R2p reference Guid, the amount, the
 * transaction and optional master id, merchant, terminal and four optional breakdown amounts.
 */
using Framework.Definitions;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    public class MomoPayRefundServiceReq : RequestBase
    {
        [DataMember]
        public Guid ReferenceForR2P { get; set; }

        [DataMember]
        public long TransactionAmount { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        /// <summary>
        /// MerchantRefId is a nullable int here, so a missing merchant stays distinct from zero.
        /// </summary>
        [DataMember]
        public int? MerchantRefId { get; set; }

        [DataMember]
        public long TerminalNodeId { get; set; }

        [DataMember]
        public long? MasterTransactionId { get; set; }

        [DataMember]
        public long? TransactionDeliveryAmount { get; set; }

        [DataMember]
        public long? TransactionLogisticFees { get; set; }

        [DataMember]
        public long? TransactionCommissionAmount { get; set; }

        [DataMember]
        public long? TransactionDiscountAmount { get; set; }
    }
}
