/*
 * A request for a lookup list. Entity and EntityWithSearch name the lookup kind, and the other
 * members narrow it by bank, country, governorate, parent ids, merchant, terminal type, flags and
 * search text.
 */
using System.Runtime.Serialization;
using Framework.Definitions;
using Framework.Definitions.Transform;

namespace Common.Message.LookupMessages
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized, so a new filter needs the
    /// attribute to reach the service.
    /// </summary>
    [DataContract]
    public class FetchLookupReq : TransformRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        /// <summary>
        /// CountryId and GovernorateId are not nullable, so an unset one is sent as 0.
        /// </summary>
        [DataMember]
        public long CountryId { get; set; }

        [DataMember]
        public bool? Enabled { get; set; }

        [DataMember]
        public LookupEntities Entity { get; set; }

        [DataMember]
        public LookupEntitiesWithSearch EntityWithSearch { get; set; }

        [DataMember]
        public int GovernorateId { get; set; }

        [DataMember]
        public bool? IncludeInConfig { get; set; }

        [DataMember]
        public bool? IsAggregator { get; set; }

        [DataMember]
        public bool? IsPayOnDelivery { get; set; }

        [DataMember]
        public bool? IsSuspend { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public int? MerchantRefId { get; set; }

        [DataMember]
        public long? Parent1Id { get; set; }

        [DataMember]
        public long? Parent2Id { get; set; }

        [DataMember]
        public string SearchTxt { get; set; }

        [DataMember]
        public int? SupportChannel { get; set; }

        [DataMember]
        public int? TerminalTypeId { get; set; }

        [DataMember]
        public string mVisaBin { get; set; }
    }
}
