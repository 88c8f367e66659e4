/*
 * Asks to authorize a merchant refund, carrying whole Merchant and Terminal objects rather than
 * ids, plus bank, transaction, amounts, flags and a base URL.
 */
using Common.DbPropertyLayer;
using Framework.Definitions;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class MoMoPayAuthorizeMerchantForRefundReq : RequestBase
    {
        [DataMember]
        public Merchant Merchant { get; set; }

        [DataMember]
        public Terminal Terminal { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long TransactionAmount { get; set; }

        /// <summary>
        /// IsMomo and IsMaster are plain bools, so they are false unless set.
        /// </summary>
        [DataMember]
        public bool IsMomo { get; set; }

        /// <summary>
        /// Nullable, unlike the non-null TransactionId above.
        /// </summary>
        [DataMember]
        public long? MasterTransactionId { get; set; }

        [DataMember]
        public bool IsMaster { get; set; }

        [DataMember]
        public long? TransactionDeliveryAmount { get; set; }

        [DataMember]
        public string BaseURL { get; set; }

        [DataMember]
        public long? TransactionLogisticFees { get; set; }
    }
}
