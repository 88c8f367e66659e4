using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A withdrawal an aggregator made from its merchants' balances (solranex_AggWithdrawalHistorySearch): its amount in
    /// minor units, how many merchants it took from and who made it.
    /// </summary>
    public class WithdrawalHistorySearch
    {
        public virtual long Id { get; set; }

        /// <summary>
        /// Not nullable, so every withdrawal row has a creation date.
        /// </summary>
        public virtual DateTime CreateDate { get; set; }

        public virtual decimal Amount { get; set; }

        public virtual int MerchantsCount { get; set; }

        public virtual string UserName { get; set; }

        /// <summary>
        /// The search's total row count, carried on every row of the page.
        /// </summary>
        public virtual int TotalCount { get; set; }
    }
}
