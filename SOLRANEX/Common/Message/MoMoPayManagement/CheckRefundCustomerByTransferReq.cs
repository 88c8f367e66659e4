/*
 * Identifies a customer refund by transfer: reference, merchant, terminal, mobile number,
 * transaction and master ids, host, and the amount with its optional fee, delivery, commission and
 * discount parts.
 */
using Common.Message.CubeMessages.PayLink;
using Framework.Definitions.Transform;
using System;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class CheckRefundCustomerByTransferReq : TransformRequestBase
    {
        [DataMember]
        public Guid ReferenceId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public long TerminalNodeId { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long HostId { get; set; }

        /// <summary>
        /// A long here, unlike the decimal amounts that some sibling messages use.
        /// </summary>
        [DataMember]
        public long TransactionAmount { get; set; }

        [DataMember]
        public long MasterTransactionId { get; set; }

        /// <summary>
        /// The four breakdown amounts are nullable, so a missing part stays distinct from a zero
        /// one.
        /// </summary>
        [DataMember]
        public long? TransactionLogisticFees { get; set; }

        [DataMember]
        public long? TransactionDeliveryAmount { get; set; }

        [DataMember]
        public long? TransactionCommissionAmount { get; set; }

        [DataMember]
        public long? TransactionDiscountAmount { get; set; }
    }
}
