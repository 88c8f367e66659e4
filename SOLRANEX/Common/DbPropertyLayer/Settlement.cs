/*
 * Maps one settlement batch: sale and refund counts and totals, with its batch, terminal, merchant
 * and optional date.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class Settlement
    {
        public virtual int Id { get; set; }

        public virtual int BatchId { get; set; }

        public virtual int SalesCount { get; set; }

        public virtual int SaleTotals { get; set; }

        public virtual int RefundTotals { get; set; }

        public virtual int RefundCount { get; set; }

        /// <summary>
        /// A decimal, the same type as the terminal id on the transaction entity.
        /// </summary>
        public virtual decimal TerminalId { get; set; }

        public virtual int MerchantRefId { get; set; }

        public virtual DateTime? Date { get; set; }

        public virtual int TerminalNodeId { get; set; }

        public virtual decimal? MerchantId { get; set; }

    }
}
