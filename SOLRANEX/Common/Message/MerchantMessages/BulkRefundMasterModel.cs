using Common.DbPropertyLayer;

namespace Common.Message.MerchantMessages
{
    /// <summary>
    /// A row of the bulk refund files search, with the search's total row count.
    /// </summary>
    public class BulkRefundMasterModel : BulkRefundMaster
    {
        /// <summary>
        /// Repeated on every row; it counts all matching rows, not only this page.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
