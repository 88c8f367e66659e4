/*
 * Search filter for terminals with many optional criteria: bank, merchant and branch, aggregator,
 * app version, terminal type, serial, name, node, terminal and acquirer ids, an updated flag, a
 * last-update date, a bulk upload master id and a creation date range.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchTerminalReq : SearchRequestBase
    {
        /// <summary>
        /// Every value-typed filter here is nullable, so an unset criterion arrives as null rather
        /// than as 0 or false.
        /// </summary>
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public bool? IsUpdated { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public int? AppVersionId { get; set; }

        [DataMember]
        public string TerminalSerial { get; set; }

        [DataMember]
        public long? NodeId { get; set; }

        [DataMember]
        public long? TerminalId { get; set; }

        [DataMember]
        public DateTime? LastUpdate { get; set; }

        [DataMember]
        public string AcquirerId { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public int? TerminalTypeId { get; set; }

        [DataMember]
        public long? AggregatorId { get; set; }

        [DataMember]
        public string TerminalName { get; set; }

        [DataMember]
        public long? BulkTerminalMasterId { get; set; }

        /// <summary>
        /// CreationDateFrom and CreationDateTo are independent nullable bounds, so either may be
        /// sent alone.
        /// </summary>
        [DataMember]
        public DateTime? CreationDateFrom { get; set; }

        [DataMember]
        public DateTime? CreationDateTo { get; set; }
    }
}
