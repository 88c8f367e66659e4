using Common.DbPropertyLayer;

namespace Common.Message.MerchantMessages
{
    /// <summary>
    /// A row of the bulk request-to-pay files search, with the search's total row count.
    /// </summary>
    public class BulkR2PMasterModel : BulkR2PMaster
    {
        /// <summary>
        /// Repeated on every row; it counts all matching rows, not only this page.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
