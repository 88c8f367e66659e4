/*
 * One row of an AMS transaction search: a transaction's amount, fee parts, tips and net amount,
 * with its merchant, type and date.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class AMSTransactionSearch
    {
        public virtual decimal? AcqFees { get; set; }
        public virtual decimal Amount { get; set; }
        /// <summary>
        /// CRDRType is held as a decimal here, like the amount columns around it.
        /// </summary>
        public virtual decimal CRDRType { get; set; }
        public virtual decimal? ConsumerAmount { get; set; }
        public virtual decimal ConvFees { get; set; }
        public virtual decimal? MDRCalcValue { get; set; }
        public virtual string MerchantID { get; set; }
        public virtual string MerchantName { get; set; }
        public virtual long NetAmount { get; set; }
        public virtual decimal Tips { get; set; }
        /// <summary>
        /// TotalCount, TotalAmount and TotalNetAmount describe the whole search, carried on a row
        /// beside that row's own values.
        /// </summary>
        public virtual int TotalCount { get; set; }

        public virtual decimal TotalAmount { get; set; }
        public virtual decimal TotalNetAmount { get; set; }
        public virtual string TransactionType { get; set; }
        public virtual long? TransactionTypeID { get; set; }
        public virtual DateTime? TrxnDate { get; set; }
        public virtual long TxnId { get; set; }
    }
}
