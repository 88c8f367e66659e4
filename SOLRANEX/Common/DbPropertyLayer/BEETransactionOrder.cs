/*
 * Links a transaction number to its string BEE transaction number.
 */
namespace Common.DbPropertyLayer
{
    public class BEETransactionOrder
    {
        public virtual long TransactionNo { get; set; }

        public virtual string BEETransactionNo { get; set; }
    }
}
