/*
 * Answers ValidateHostWithMerchantReq with one flag, isAttachedToMerchant, serialized under that
 * exact lowercase-first name.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class ValidateHostWithMerchantRes : TransformResponseBase
    {
        [DataMember]
        public bool isAttachedToMerchant { get; set; }
    }
}
