/*
 * Extends AMSTransactionSearch; its TxnId hides the base property of that name.
 */
namespace Common.DbPropertyLayer
{
    public class AMSTransactionNonSettledSearch : AMSTransactionSearch
    {
        public virtual long TxnId { get; set; }
    }
}
