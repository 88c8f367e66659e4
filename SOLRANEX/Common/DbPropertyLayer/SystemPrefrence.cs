/*
 * Holds one preference row: a decimal activity threshold, a flag for whether activity is counted,
 * an optional date window and an optional bank.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class SystemPrefrence
    {
        public virtual int Id { get; set; }

        public virtual decimal ActivityTransactionThreshold { get; set; }

        public virtual bool ActivityIsCount { get; set; }

        public virtual DateTime? DateFrom { get; set; }

        public virtual DateTime? DateTo { get; set; }

        public virtual long? BankId { get; set; }
    }
}
