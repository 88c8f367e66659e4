/*
 * Request naming one bulk R2P master by a nullable id, the same shape as SaveBulkR2PReq.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class StopSaveBulkR2PReq : TransformRequestBase
    {
        [DataMember]
        public long? BulkR2PMasterId { get; set; }
    }
}
