/*
 * Records that one user may act on one approval pipeline operation.
 */
namespace Common.DbPropertyLayer
{
    public class ApprovalModuleAccess
    {
        public virtual long Id { get; set; }

        public virtual int PipelineOperation { get; set; }

        public virtual int UserId { get; set; }
    }
}
