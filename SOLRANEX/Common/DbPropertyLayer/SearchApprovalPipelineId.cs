/*
 * Holds one long Id; SearchApprovalBatchId holds an int Id, so the two are not interchangeable.
 */
namespace Common.DbPropertyLayer
{
    public class SearchApprovalPipelineId
    {
        public virtual long Id { get; set; }
    }
}
