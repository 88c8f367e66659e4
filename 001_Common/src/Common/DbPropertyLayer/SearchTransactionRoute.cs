namespace Common.DbPropertyLayer
{
    public class SearchTransactionRoute : TransactionRoute
    {
        public virtual int TotalCount { get; set; }
    }
}
