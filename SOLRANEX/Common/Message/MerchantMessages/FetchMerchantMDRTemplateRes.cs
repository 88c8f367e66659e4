/*
 * Answer with two lists, the MerchantMDRExceptionalVM view rows and the MerchantMDRExpTemplate
 * rows, each serialized as a data member.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantMDRTemplateRes : TransformResponseBase
    {
        [DataMember]
        public List<MerchantMDRExceptionalVM> MerchantMDRExceptional { get; set; }

        [DataMember]
        public List<MerchantMDRExpTemplate> MerchantMDRExpTemplate { get; set; }
    }
}
