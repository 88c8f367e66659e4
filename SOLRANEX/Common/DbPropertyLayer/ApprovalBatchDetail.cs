/*
 * One transaction inside an ApprovalBatch (BatchId), with its own optional status and message.
 */
namespace Common.DbPropertyLayer
{
    public class ApprovalBatchDetail
    {
        public virtual int Id { get; set; }

        public virtual int? BatchId { get; set; }

        public virtual long TxnId { get; set; }

        public virtual int? StatusId { get; set; }

        public virtual string Message { get; set; }
    }
}
