/*
 * A maker-checker batch of approvals: its status, maker and optional checker, item count, batch
 * number, settlement flag, rejection reason, optional parent batch and optional AMS id, with
 * nullable create and update dates.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class ApprovalBatch
    {
        public virtual int ID { get; set; }

        public virtual int Status { get; set; }

        public virtual DateTime? CreateDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual int MakerId { get; set; }

        public virtual int? CheckerId { get; set; }

        public virtual int Count { get; set; }

        public virtual string BatchNo { get; set; }

        public virtual bool IsSettle { get; set; }

        public virtual string RejectReason { get; set; }

        public virtual int? ParentId { get; set; }

        public virtual long? AMSId { get; set; }
    }
}
