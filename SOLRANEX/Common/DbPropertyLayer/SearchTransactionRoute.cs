/*
 * Extends TransactionRoute with the bank's and host's names and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchTransactionRoute : TransactionRoute
    {
        public virtual string BankName { get; set; }
        public virtual string HostName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
