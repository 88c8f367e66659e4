/*
 * Request carrying a merchant id to check, as a decimal, with its acquirer id, bank, merchant name
 * and merchant ref id. The numeric fields are not nullable and default to 0.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class ValidateMerchantIdReq : TransformRequestBase
    {
        [DataMember]
        public string AcquirerId { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public decimal MerchantId { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }
    }
}
