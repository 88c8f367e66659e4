using System;

namespace Common.DbPropertyLayer
{
    /// <summary>A row of the transactions search: the transaction with its type's name and the totals of the search.</summary>
    public class SearchTransactionGrid : SearchTransaction
    {
        public virtual long Id { get; set; }
        public virtual DateTime? Date { get; set; }
        public virtual decimal? MerchantId { get; set; }
        public virtual string MerchantName { get; set; }
        public virtual decimal TerminalId { get; set; }
        public virtual string CardNo { get; set; }
        public virtual string STAN { get; set; }
        public virtual string RRN { get; set; }
        public virtual string AuthCode { get; set; }
        public virtual string Currency { get; set; }
        public virtual string TransactionType { get; set; }
        /// <summary>
        /// TotalCount and TotalAmount cover the whole search and so repeat on each row. Take them
        /// from one row, never sum them.
        /// </summary>
        public virtual int TotalCount { get; set; }
        public virtual decimal TotalAmount { get; set; }
    }
}
