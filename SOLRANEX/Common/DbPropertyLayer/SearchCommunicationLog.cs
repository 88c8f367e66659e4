/*
 * Extends CommunicationLog with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchCommunicationLog : CommunicationLog
    {
        public virtual int TotalCount { get; set; }
    }
}
