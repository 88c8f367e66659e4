namespace Common.DbPropertyLayer
{
    /// <summary>The transactions of one type of a merchant in a period: their count, amount, net amount and fees.</summary>
    public class TransctionTotalAmount
    {
        /// <summary>
        /// Rows differ by TxnTypeId, so adding TotalAmount over all rows adds every type together.
        /// MerchantId may be null.
        /// </summary>
        public virtual decimal? MerchantId { get; set; }
        public virtual string MerchantName { get; set; }
        public virtual int TxnTypeId { get; set; }
        public virtual int TransactionCount { get; set; }
        public virtual decimal TotalAmount { get; set; }
        public virtual decimal NetAmount { get; set; }
        public virtual decimal FeeAmount { get; set; }
    }
}
