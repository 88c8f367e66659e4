using Common.DbPropertyLayer;

namespace Common.Message.ApprovalPipelineMessages
{
    /// <summary>
    /// An approval batch selected by id for the bulk batch details grid, with the total row count.
    /// </summary>
    public class BulkBatchDetailsModel : ApprovalBatch
    {
        /// <summary>
        /// The total row count of the whole search, not of this batch.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
