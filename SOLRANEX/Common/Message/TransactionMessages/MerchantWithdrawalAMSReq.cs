/*
 * Withdrawal request for one Merchant entity, with a decimal amount and a settlement date; an
 * absent SettlementDate arrives as DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class MerchantWithdrawalAMSReq : TransformRequestBase
    {
        [DataMember]
        public decimal AMSTransactionAmount { get; set; }

        [DataMember]
        public Merchant Merchant { get; set; }

        [DataMember]
        public DateTime SettlementDate { get; set; }
    }
}
