namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A transaction of a date range search for a terminal, with the totals of the whole search repeated on each row.
    /// </summary>
    public class SearchTransactionByDate
    {
        public virtual long ID { get; set; }
        /// <summary>
        /// RRN is a decimal here but a string in SearchTransactionGrid, so convert it when moving
        /// between them.
        /// </summary>
        public virtual decimal? Amount { get; set; }
        public virtual string CardNo { get; set; }
        public virtual int? ResponseCode { get; set; }
        public virtual int CurrencyId { get; set; }
        public virtual string Currency { get; set; }
        public virtual int? HostRefId { get; set; }
        public virtual int TxnTypeId { get; set; }
        public virtual decimal? RRN { get; set; }
        public virtual string ExternalReceiptNo { get; set; }
        public virtual string STAN { get; set; }
        public virtual int TotalCount { get; set; }
        /// <summary>
        /// These totals are the same on every row, so read them from one row instead of summing.
        /// Three rows each showing 3 would sum to 9.
        /// </summary>
        public virtual int TotalCountApprovedSale { get; set; }
        public virtual decimal TotalAmntApprovedSale { get; set; }
        public virtual int TotalCountApprovedVoid { get; set; }
        public virtual decimal TotalAmntApprovedVoid { get; set; }
        public virtual int TotalCountApprovedRefund { get; set; }
        public virtual decimal TotalAmntApprovedRefund { get; set; }
    }
}
