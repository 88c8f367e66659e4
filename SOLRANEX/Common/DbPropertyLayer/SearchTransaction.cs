/*
 * Holds a transaction's amounts, refund flag, response code and type id. SearchTransactionGrid
 * builds on it with identifying and display fields.
 */
namespace Common.DbPropertyLayer
{
    public class SearchTransaction
    {
        public virtual decimal Amount { get; set; }
        public virtual decimal? FeeAmount { get; set; }
        /// <summary>
        /// Amount is never null, but FeeAmount, TipAmount and ResponseCode may be.
        /// </summary>
        public virtual bool IsRefund { get; set; }
        public virtual int? ResponseCode { get; set; }
        public virtual decimal? TipAmount { get; set; }
        public virtual int TxnTypeId { get; set; }
    }
}
