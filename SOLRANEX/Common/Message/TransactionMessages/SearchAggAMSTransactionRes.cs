/*
 * Returns the rows of an aggregator AMS transaction search with their count, amount total and net
 * amount total, plus the DecimalFraction of the amounts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchAggAMSTransactionRes : TransformResponseBase
    {
        [DataMember]
        public List<Common.DbPropertyLayer.AggAMSTransactionSearch> TransactionlList { get; set; }

        [DataMember]
        public int TotalTransactionCount { get; set; }

        [DataMember]
        public decimal TotalTransactionAmount { get; set; }

        [DataMember]
        public decimal TotalTransactionNetAmount { get; set; }

        [DataMember]
        public int DecimalFraction { get; set; }
    }
}
