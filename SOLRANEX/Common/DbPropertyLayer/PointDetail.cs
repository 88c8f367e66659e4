/*
 * Pairs a point transaction with a card transaction: touch points redeemed and the total amount by
 * point and by card.
 */
namespace Common.DbPropertyLayer
{
    public class PointDetail
    {
        public virtual long PointTransactionId { get; set; }
        public virtual long CardTransactionId { get; set; }
        public virtual decimal RedeemedTouchPoints { get; set; }
        public virtual decimal TotalAmountByPoint { get; set; }
        public virtual decimal TotalAmountByCard { get; set; }
    }
}
