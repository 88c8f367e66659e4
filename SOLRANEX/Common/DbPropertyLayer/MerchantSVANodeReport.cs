/*
 * Holds the SVA figures of a merchant for the date in SVADate: opening balance, fund movement and
 * closing balance.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MerchantSVANodeReport
    {
        public virtual long MerchantRefID { get; set; }

        public virtual decimal OpeningBalance { get; set; }

        public virtual decimal FundMovement { get; set; }

        public virtual decimal ClosingBalance { get; set; }

        public virtual DateTime SVADate { get; set; }
    }
}
