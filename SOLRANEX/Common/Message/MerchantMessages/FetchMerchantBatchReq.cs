/*
 * Request for one terminal merchant batch, identified by its Id.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantBatchReq : TransformRequestBase
    {
        [DataMember]
        public long Id { get; set; }
    }
}
