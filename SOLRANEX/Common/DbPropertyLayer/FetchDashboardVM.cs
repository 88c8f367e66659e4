using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A row of the dashboard statistics: count and amount of the transactions of one day, grouped as the query asks
    /// (by terminal type, by merchant or by terminal).
    /// </summary>
    public class FetchDashboardVM
    {
        public virtual DateTime Date { get; set; }

        public virtual long TotalCount { get; set; }

        public virtual decimal TotalAmount { get; set; }

        /// <summary>
        /// TerminalTypeId, MerchantID and TerminalId are non-nullable, so a grouping that leaves
        /// one unset gives 0, not null.
        /// </summary>
        public virtual int TerminalTypeId { get; set; }

        public virtual long MerchantID { get; set; }

        public virtual long TerminalId { get; set; }
    }
}
