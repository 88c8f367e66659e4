/*
 * Holds per-transaction minimum and maximum amounts, a daily count limit, daily and monthly amount
 * limits, an optional aggregator limit and an optional operating-hours window.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class TransactionLimit
    {
        public virtual long Id { get; set; }
        public virtual decimal MinTxnAmount { get; set; }
        public virtual decimal MaxTxnLimit { get; set; }
        public virtual int MaxTxnCountDay { get; set; }
        /// <summary>
        /// If either hour is null, lifted TimeSpan comparisons return false, so code that tests the
        /// window must handle null first.
        /// </summary>
        public virtual TimeSpan? TxnOperationHourFrom { get; set; }
        public virtual TimeSpan? TxnOperationHourTo { get; set; }
        public virtual decimal DailyLimitAmount { get; set; }
        public virtual decimal MonthlyLimitAmount { get; set; }
        public virtual decimal? MaxLimitForAggregator { get; set; }
    }
}
