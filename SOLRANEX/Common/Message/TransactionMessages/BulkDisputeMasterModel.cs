using Common.DbPropertyLayer;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// A row of the bulk dispute files search, with the search's total row count.
    /// </summary>
    public class BulkDisputeMasterModel : BulkDisputeMaster
    {
        /// <summary>
        /// Not marked DataMember; whether it is serialized depends on how BulkDisputeMaster is
        /// attributed.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
