/*
 * Response returning two nullable values, IsRegisterUser and PipelineId, either of which may come
 * back unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SaveMerchantBranchRes : TransformResponseBase
    {
        [DataMember]
        public bool? IsRegisterUser { get; set; }

        [DataMember]
        public long? PipelineId { get; set; }
    }
}
