using Common.DbPropertyLayer;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// A row of the bulk dispute file's records search, with the search's total row count.
    /// </summary>
    public class BulkDisputeDetailsModel : BulkDisputeDetails
    {
        /// <summary>
        /// Not marked DataMember; whether it is serialized depends on how BulkDisputeDetails is
        /// attributed.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
