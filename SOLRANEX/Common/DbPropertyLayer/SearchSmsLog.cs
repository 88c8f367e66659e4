/*
 * Extends SmsLog with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchSmsLog : SmsLog
    {
        public virtual int TotalCount { get; set; }
    }
}
