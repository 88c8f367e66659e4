/*
 * Searches withdrawal history by an optional aggregator and an optional date range, on top of
 * whatever SearchRequestBase carries.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchWithdrawalHistoryReq : SearchRequestBase
    {
        [DataMember]
        public long? AggregatorId { get; set; }

        [DataMember]
        public DateTime? endDate { get; set; }

        [DataMember]
        public DateTime? startDate { get; set; }
    }
}
