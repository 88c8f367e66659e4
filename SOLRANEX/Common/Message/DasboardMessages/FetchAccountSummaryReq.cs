/*
 * Asks for a merchant's account summary; both ids are nullable, so either one may be left out.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchAccountSummaryReq : TransformRequestBase
    {
        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }
    }
}
