using Common.DbPropertyLayer;

namespace Common.Message.ApprovalPipelineMessages
{
    /// <summary>
    /// A row of the bulk approval details search, with the search's total row count.
    /// </summary>
    public class BulkApprovalDetailsModel : BulkApprovalDetails
    {
        /// <summary>
        /// A count for the whole search, so every row of one result holds the same value.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
