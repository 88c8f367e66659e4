using Common.DbPropertyLayer;

namespace Common.Message.TerminalMessages
{
    /// <summary>
    /// A row of the bulk terminal file's records search, with the search's total row count.
    /// </summary>
    public class BulkTerminalDetailsModel : BulkTerminalDetails
    {
        /// <summary>
        /// Not a column of the record itself. Every row of one search carries the same total.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
