/*
 * Describes one session: its user, a required first action time, an optional last action time and
 * a total count.
 */
using System;
namespace Common.DbPropertyLayer
{
    public class SearchAuditLog
    {
        public virtual string SessionId { get; set; }
        public virtual string UserName { get; set; }
        public virtual DateTime MinActionDate { get; set; }
        public virtual DateTime? MaxActionDate { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
