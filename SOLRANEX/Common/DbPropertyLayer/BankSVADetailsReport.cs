/*
 * A report row with a bank, a transaction type and an SVADate, carrying a decimal Value and an
 * integer Volume, and no Id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BankSVADetailsReport
    {
        public virtual long BankId { get; set; }

        public virtual int TransactionType { get; set; }

        public virtual decimal Value { get; set; }

        public virtual int Volume { get; set; }

        public virtual DateTime SVADate { get; set; }
    }
}
