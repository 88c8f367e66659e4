/*
 * Request for a branch of MerchantRefId's merchant, carrying a FetchMerchantBranchType together
 * with the branch code, optional id and name.
 */
using System.Runtime.Serialization;
using Common.Constants;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantBranchReq : TransformRequestBase
    {
        [DataMember]
        public FetchMerchantBranchType FetchType { get; set; }

        [DataMember]
        public string MerchantBranchCode { get; set; }

        /// <summary>
        /// MerchantBranchId is nullable while MerchantRefId is not, so the merchant reference is
        /// always sent.
        /// </summary>
        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public string MerchantBranchName { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }
    }
}
