/*
 * Request for a merchant's BraroNia code data. The branch, wallet account and mVisa account are
 * optional, while MerchantRefId is always sent.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class GetBraroNiaCodeReq : TransformRequestBase
    {
        /// <summary>
        /// The DataMember name defaults to the property name, so MerchantBranckId is serialized
        /// with that spelling.
        /// </summary>
        [DataMember]
        public long? MerchantBranckId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public long? WalletAccountId { get; set; }

        [DataMember]
        public string mVisaAccountId { get; set; }
    }
}
