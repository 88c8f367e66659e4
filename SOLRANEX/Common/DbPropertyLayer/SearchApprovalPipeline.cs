/*
 * Extends ApprovalPipeline with the maker's, checker's and destination's names, an error message
 * and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchApprovalPipeline : ApprovalPipeline
    {
        public virtual string MakerName { get; set; }
        public virtual string CheckerName { get; set; }
        public virtual string DestinationName { get; set; }
        public virtual string MessageError { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
