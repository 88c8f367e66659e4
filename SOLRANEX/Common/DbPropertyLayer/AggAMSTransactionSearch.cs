using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A balance movement of an aggregator's merchant not withdrawn yet (solranex_AggAMSTransactionSearch): what the
    /// aggregator may withdraw (WithdrawalAmount, minor units) and whether the page has it selected (IsWithdrawal); each
    /// row carries the count and totals of the search.
    /// </summary>
    public class AggAMSTransactionSearch
    {
        public virtual long AMSTransactionId { get; set; }

        public virtual long TxnId { get; set; }

        public virtual DateTime? TrxnDate { get; set; }

        public virtual string MerchantRefID { get; set; }

        public virtual string MerchantId { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual string TransactionType { get; set; }

        public virtual decimal Amount { get; set; }

        public virtual decimal MDRCalcValue { get; set; }

        public virtual string SettBankAccNumber { get; set; }

        /// <summary>
        /// WithdrawalAmount is in minor units; for example, with two decimals, 150.25 is 15025.
        /// </summary>
        public virtual decimal WithdrawalAmount { get; set; }

        public virtual bool IsWithdrawal { get; set; }

        /// <summary>
        /// The count and totals cover the whole search and repeat on every row. Read them from one
        /// row, because summing them over the rows multiplies them.
        /// </summary>
        public virtual int TotalCount { get; set; }

        public virtual decimal TotalAmount { get; set; }

        public virtual decimal TotalNetAmount { get; set; }
    }
}
