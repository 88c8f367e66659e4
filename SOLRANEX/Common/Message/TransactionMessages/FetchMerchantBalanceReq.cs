/*
 * Merchant balance request by bank and merchant reference id, with an optional parent id; only
 * ParentId may be null.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchMerchantBalanceReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public long? ParentId { get; set; }
    }
}
