/*
 * Asks for one merchant's dashboard. MerchantBranchId is an int while MerchantRefId is a long, and
 * BankId is nullable, so it may be left out.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchMerchantDashboardReq : TransformRequestBase
    {
        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public int MerchantBranchId { get; set; }

        [DataMember]
        public long? BankId { get; set; }
    }
}
