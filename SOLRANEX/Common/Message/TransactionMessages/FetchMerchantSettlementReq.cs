/*
 * Merchant settlement request for a bank, with an optional date range, merchant, settlement id
 * string and settlement type; every filter but BankId can be left null, and either date bound may
 * be sent alone.
 */
using System;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchMerchantSettlementReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public string SettlementId { get; set; }

        [DataMember]
        public int? SettlementType { get; set; }
    }
}
