/*
 * Extends SystemEventLog with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchSystemLog : SystemEventLog
    {
        public virtual int TotalCount { get; set; }
    }
}
