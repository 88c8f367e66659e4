/*
 * Request to fetch a merchant. Only IncludeDeleted is nullable, so the bank, both merchant ids and
 * AggregatorServices are always sent.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantReq : TransformRequestBase
    {
        [DataMember]
        public bool AggregatorServices { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public bool? IncludeDeleted { get; set; }

        /// <summary>
        /// MerchantId is decimal while MerchantRefId is long.
        /// </summary>
        [DataMember]
        public decimal MerchantId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }
    }
}
