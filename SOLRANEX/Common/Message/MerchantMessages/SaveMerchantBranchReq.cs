/*
 * Request carrying a MerchantBranch entity together with loose user fields (full name, user name,
 * email, phone) and a notification method code.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SaveMerchantBranchReq : TransformRequestBase
    {
        [DataMember]
        public MerchantBranch MerchantBranch { get; set; }

        [DataMember]
        public string MerchantBranchFullName { get; set; }

        /// <summary>
        /// A nullable int code whose values are not defined in these messages.
        /// </summary>
        [DataMember]
        public int? MerchantBranchNotificationMethod { get; set; }

        [DataMember]
        public string MerchantBranchUserEmail { get; set; }

        [DataMember]
        public string MerchantBranchUserName { get; set; }

        [DataMember]
        public string MerchantBranchUserPhone { get; set; }
    }
}
