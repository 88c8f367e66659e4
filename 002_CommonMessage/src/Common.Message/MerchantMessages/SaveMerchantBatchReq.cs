using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SaveMerchantBatchReq : TransformRequestBase
    {
        [DataMember]
        public string MerchantBatch { get; set; }
    }
}
