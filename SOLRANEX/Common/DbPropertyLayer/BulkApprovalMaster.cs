/*
 * Heads a bulk approval batch with a user id, an approvals count, an optional action type and
 * status, and nullable timestamps.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkApprovalMaster
    {
        public virtual long Id { get; set; }

        public virtual int? Status { get; set; }

        public virtual DateTime? CreateDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual int UserId { get; set; }

        public virtual int ApprovalsCount { get; set; }

        public virtual int? ActionTypeId { get; set; }
    }
}
