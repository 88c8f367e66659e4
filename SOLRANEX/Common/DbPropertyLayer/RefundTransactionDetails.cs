/*
 * Records a refund's reason and source, with the optional creator user id and original transaction
 * id.
 */
namespace Common.DbPropertyLayer
{
    public class RefundTransactionDetails
    {
        public virtual long Id { get; set; }
        public virtual string RefundReason { get; set; }
        public virtual int RefundSource { get; set; }
        public virtual int? RefundUserCreatorId { get; set; }
        public virtual long? OriginalTxnId { get; set; }
    }
}
