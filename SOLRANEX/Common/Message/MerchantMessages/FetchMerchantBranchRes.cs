/*
 * Answer with a single SearchMerchantBranch, serialized under the name MerchantBranch.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantBranchRes : TransformResponseBase
    {
        [DataMember]
        public SearchMerchantBranch MerchantBranch { get; set; }
    }
}
