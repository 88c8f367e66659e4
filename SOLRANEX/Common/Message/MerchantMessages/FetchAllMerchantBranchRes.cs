/*
 * Answer listing the merchant's branches as DoSearchMerchantBranch rows, serialized under the name
 * MerchantBranches.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchAllMerchantBranchRes : TransformResponseBase
    {
        [DataMember]
        public List<DoSearchMerchantBranch> MerchantBranches { get; set; }
    }
}
