/*
 * An aggregator-side AMS balance movement: a transaction's amount, fee parts and net amount, with
 * flags for settlement and withdrawal.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class AggAMSTransaction
    {
        public virtual long AMSTransactionId { get; set; }

        public virtual long TxnId { get; set; }

        public virtual int TransactionTypeId { get; set; }

        /// <summary>
        /// The amount and fee columns are nullable here, unlike AMSTransactions, so a reader has to
        /// handle null for each.
        /// </summary>
        public virtual decimal? Amount { get; set; }

        public virtual decimal? CRDRType { get; set; }

        public virtual decimal? MDRCalcValue { get; set; }

        public virtual decimal? ConvFees { get; set; }

        public virtual decimal? Tips { get; set; }

        public virtual decimal? AcqFees { get; set; }

        public virtual decimal? NetAmount { get; set; }

        public virtual DateTime CreateDateTime { get; set; }

        public virtual DateTime? UpdateDateTime { get; set; }

        public virtual decimal? ConsumerAmount { get; set; }

        public virtual bool IsSettled { get; set; }

        /// <summary>
        /// MerchantRefID is a nullable long here, while AMSTransactions keeps it as int?.
        /// </summary>
        public virtual long? MerchantRefID { get; set; }

        public virtual bool IsWithdrawal { get; set; }

        public virtual long? WithdrawalAMSId { get; set; }
    }
}
