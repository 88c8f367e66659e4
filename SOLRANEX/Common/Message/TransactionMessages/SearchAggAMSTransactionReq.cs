/*
 * Filters an aggregator-level AMS transaction search by bank, merchant, aggregator, date range and
 * two numeric ranges, with every filter nullable.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchAggAMSTransactionReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public long? MerchantRefID { get; set; }

        [DataMember]
        public DateTime? startDate { get; set; }

        [DataMember]
        public DateTime? endDate { get; set; }

        [DataMember]
        public long? AggregatorId { get; set; }

        /// <summary>
        /// AmountFrom and AmountTo, like DueFrom and DueTo, are pairs of bounds. Each bound is
        /// nullable on its own, so a range may be open at either end.
        /// </summary>
        [DataMember]
        public decimal? AmountFrom { get; set; }

        [DataMember]
        public decimal? AmountTo { get; set; }

        [DataMember]
        public decimal? DueFrom { get; set; }

        [DataMember]
        public decimal? DueTo { get; set; }
    }
}
