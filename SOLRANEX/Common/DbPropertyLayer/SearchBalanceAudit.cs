/*
 * Maps one audit message with its creation time and a total count.
 */
using System;
namespace Common.DbPropertyLayer
{
    public class SearchBalanceAudit
    {
        public virtual string AuditMessage { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
