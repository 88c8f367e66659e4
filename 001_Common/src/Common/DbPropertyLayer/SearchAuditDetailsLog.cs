using System;

namespace Common.DbPropertyLayer
{
    public class SearchAuditDetailsLog
    {
        public virtual DateTime? ActionDate { get; set; }
    }
}
