/*
 * Refund request built on RequestBase rather than the transform bases, carrying merchant and
 * terminal ids, two amounts, and optional transaction ids and breakdown amounts.
 */
using Framework.Definitions;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class CubeRefundReq : RequestBase
    {
        [DataMember]
        public long MerchantId { get; set; }

        [DataMember]
        public long TerminalId { get; set; }

        /// <summary>
        /// The decimal Amount sits beside the long TransactionAmount; they are separate fields and
        /// neither is derived from the other here.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public long TransactionAmount { get; set; }

        [DataMember]
        public long? TransactionId { get; set; }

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
