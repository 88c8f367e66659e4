using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.LookupMessages
{
    [DataContract]
    public class FetchLookupReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long CountryId { get; set; }

        [DataMember]
        public bool? Enabled { get; set; }

        [DataMember]
        public List<SearchBank> Entity { get; set; }

        [DataMember]
        public string EntityWithSearch { get; set; }

        [DataMember]
        public int GovernorateId { get; set; }

        [DataMember]
        public bool? IncludeInConfig { get; set; }

        [DataMember]
        public bool IsAggregator { get; set; }

        [DataMember]
        public bool IsPayOnDelivery { get; set; }

        [DataMember]
        public bool? IsSuspend { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public long? Parent1Id { get; set; }

        [DataMember]
        public long? Parent2Id { get; set; }

        [DataMember]
        public string SearchTxt { get; set; }

        [DataMember]
        public int SupportChannel { get; set; }

        [DataMember]
        public int? TerminalTypeId { get; set; }

        [DataMember]
        public string mVisaBin { get; set; }
    }
}
