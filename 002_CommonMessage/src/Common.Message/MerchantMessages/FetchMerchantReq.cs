using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantReq : TransformRequestBase
    {
        [DataMember]
        public bool AggregatorServices { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public bool? IncludeDeleted { get; set; }

        [DataMember]
        public long MerchantId { get; set; }

        [DataMember]
        public int MerchantRefId { get; set; }
    }
}
