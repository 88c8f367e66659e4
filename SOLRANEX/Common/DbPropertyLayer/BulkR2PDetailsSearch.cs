/*
 * The fields of a BulkR2PDetails row without its ids or dates; here TransactionId is a plain long,
 * so a row with none reads 0 rather than null.
 */
namespace Common.DbPropertyLayer
{
    public class BulkR2PDetailsSearch
    {
        public virtual string InsertionMessage { get; set; }
        public virtual string ReceiverId { get; set; }
        public virtual int RecordStatus { get; set; }
        public virtual int RowNum { get; set; }
        public virtual long TransactionAmount { get; set; }
        public virtual long TransactionId { get; set; }
        public virtual string ValidationMessage { get; set; }
    }
}
