using Common.DbPropertyLayer;
using Framework.Definitions;
using System;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// A transaction a refund of Amount (minor units) is asked for, with what was refunded of it so far.
    /// </summary>
    public class CheckTransactionForRefundReq : RequestBase
    {
        public long TransactionId { get; set; }

        public int TxnTypeId { get; set; }

        public bool IsRefunded { get; set; }

        /// <summary>
        /// Long in minor units while the two totals below are decimal; convert before comparing,
        /// e.g. with two decimals 1050 is 10.50.
        /// </summary>
        public long Amount { get; set; }

        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// What was refunded of the transaction so far, in the same unit as TransactionAmount.
        /// </summary>
        public decimal TotalAmountRefunded { get; set; }

        public long? BankId { get; set; }

        public Merchant Merchant { get; set; }

        public int? HostRefId { get; set; }

        public DateTime? TxnDate { get; set; }
    }
}
