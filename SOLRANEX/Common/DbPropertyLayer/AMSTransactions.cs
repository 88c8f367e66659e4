using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A movement of a merchant's shadow balance (account management system): the amount of a transaction, its fees and the net amount.
    /// </summary>
    public class AMSTransactions
    {
        public virtual long Id { get; set; }

        public virtual long TxnId { get; set; }

        public virtual int TransactionTypeId { get; set; }

        /// <summary>
        /// The amounts here are non-nullable decimals, so unset ones read as 0, never null.
        /// </summary>
        public virtual decimal Amount { get; set; }

        public virtual decimal CRDRType { get; set; }

        public virtual decimal MDRCalcValue { get; set; }

        public virtual decimal ConvFees { get; set; }

        public virtual decimal Tips { get; set; }

        public virtual decimal AcqFees { get; set; }

        public virtual decimal NetAmount { get; set; }

        public virtual decimal ConsumerAmount { get; set; }

        public virtual int? MerchantRefID { get; set; }

        /// <summary>
        /// IsSettled, IsWithdrawal and IsSuspect all default to false on a new instance.
        /// </summary>
        public virtual bool IsSettled { get; set; }

        public virtual bool IsWithdrawal { get; set; }

        public virtual bool IsSuspect { get; set; }

        public virtual string ExternalReferenceId { get; set; }

        /// <summary>
        /// Both dates are non-nullable, so an unset one stays DateTime.MinValue.
        /// </summary>
        public virtual DateTime CreateDateTime { get; set; }

        public virtual DateTime UpdateDateTime { get; set; }
    }
}
