/*
 * Asks whether the host with HostRefId in bank BankId is attached to a merchant, and
 * ValidateHostWithMerchantRes carries the answer.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class ValidateHostWithMerchantReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int HostRefId { get; set; }
    }
}
