/*
 * Records the commission amount of one transaction, as a long.
 */
namespace Common.DbPropertyLayer
{
    public class MomoPayTransactionCommission
    {
        public virtual long Id { get; set; }

        public virtual long TransactionId { get; set; }

        public virtual long CommissionAmount { get; set; }
    }
}
