/*
 * An audit message written against one AMSBalance row, linked by AMSBalanceId, with its creation
 * time.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class AMSBalanceAudit
    {
        public virtual long AuditId { get; set; }

        public virtual long AMSBalanceId { get; set; }

        public virtual string AuditMessage { get; set; }

        public virtual DateTime CreateDate { get; set; }
    }
}
