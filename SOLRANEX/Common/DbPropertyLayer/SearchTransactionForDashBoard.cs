namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A transaction as the merchant's account summary reads it: type, method and amounts.
    /// </summary>
    public class SearchTransactionForDashBoard
    {
        public virtual long Id { get; set; }

        public virtual int TxnTypeId { get; set; }

        public virtual int TransactionMethodId { get; set; }

        /// <summary>
        /// Amount and TipAmount may be null. Use ?? 0 when summing, since null plus a number is
        /// null.
        /// </summary>
        public virtual decimal? Amount { get; set; }

        public virtual decimal? TipAmount { get; set; }

        public virtual int TotalCount { get; set; }
    }
}
