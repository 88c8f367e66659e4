/*
 * Response returning the merchant's MerchantRefId as a long, 0 when not set.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SaveMerchantRes : TransformResponseBase
    {
        [DataMember]
        public long MerchantRefId { get; set; }
    }
}
