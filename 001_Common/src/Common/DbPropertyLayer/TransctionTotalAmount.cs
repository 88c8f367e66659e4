namespace Common.DbPropertyLayer
{
    public class TransctionTotalAmount
    {
        public virtual int TxnTypeId { get; set; }
        public virtual int TransactionCount { get; set; }
        public virtual decimal TotalAmount { get; set; }
        public virtual decimal FeeAmount { get; set; }
    }
}
