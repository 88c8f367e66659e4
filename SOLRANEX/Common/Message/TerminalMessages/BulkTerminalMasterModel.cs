using Common.DbPropertyLayer;

namespace Common.Message.TerminalMessages
{
    /// <summary>
    /// A row of the bulk terminal files search, with the search's total row count.
    /// </summary>
    public class BulkTerminalMasterModel : BulkTerminalMaster
    {
        /// <summary>
        /// Not a column of the file row itself. Every row of one search carries the same total.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
