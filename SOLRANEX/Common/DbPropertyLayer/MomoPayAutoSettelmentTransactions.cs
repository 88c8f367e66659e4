/*
 * Tracks the auto settlement of one MomoPay transaction: creation and settlement dates, whether it
 * is settled or a refund, and an optional original id and source.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MomoPayAutoSettelmentTransactions
    {
        public virtual long Id { get; set; }

        public virtual long TransactionId { get; set; }

        public virtual DateTime? SettelmentDate { get; set; }

        public virtual DateTime CreationDate { get; set; }

        public virtual bool IsSettled { get; set; }

        public virtual bool IsRefund { get; set; }

        public virtual long? OriginalId { get; set; }

        public virtual int? Source { get; set; }
    }
}
