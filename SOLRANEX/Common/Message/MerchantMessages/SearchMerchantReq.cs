/*
 * Search request for merchants with many optional filters: identity fields, bank and aggregator,
 * category, parent, terminal node, flags, and creation and update date ranges. Paging and sorting
 * come from SearchRequestBase.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class SearchMerchantReq : SearchRequestBase
    {
        [DataMember]
        public string AcquirerId { get; set; }

        [DataMember]
        public long? AggregatorId { get; set; }

        /// <summary>
        /// BankId and MerchantId are not nullable, so they go out as 0 when the caller does not set
        /// them.
        /// </summary>
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public long? BulkMerchantMasterId { get; set; }

        [DataMember]
        public int? CategoryCodeId { get; set; }

        /// <summary>
        /// Each end of the creation and update ranges is nullable on its own.
        /// </summary>
        [DataMember]
        public DateTime? CreationDateFrom { get; set; }

        [DataMember]
        public DateTime? CreationDateTo { get; set; }

        [DataMember]
        public string CyberSourceMID { get; set; }

        [DataMember]
        public bool? IsActive { get; set; }

        [DataMember]
        public bool? IsDeleted { get; set; }

        [DataMember]
        public bool? IsDocumentsReceived { get; set; }

        /// <summary>
        /// A decimal, as in GetNewMerchantIdRes and ValidateMerchantIdReq.
        /// </summary>
        [DataMember]
        public decimal MerchantId { get; set; }

        [DataMember]
        public int? MerchantParentId { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string NationalId { get; set; }

        [DataMember]
        public int? TerminalNodeId { get; set; }

        [DataMember]
        public DateTime? UpdatedDateFrom { get; set; }

        [DataMember]
        public DateTime? UpdatedDateTo { get; set; }
    }
}
