/*
 * Holds one integer Id and nothing else, so a result made of that single column can be read into
 * it.
 */
namespace Common.DbPropertyLayer
{
    public class SearchApprovalBatchId
    {
        public virtual int Id { get; set; }
    }
}
