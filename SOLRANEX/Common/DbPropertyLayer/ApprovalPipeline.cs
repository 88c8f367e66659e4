/*
 * One maker-checker request: who made it and who checked it and when, for which bank, action and
 * operation type, its status and rejection reason, the request serialized as text, the old data
 * serialized for an update, and an optional parent request.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class ApprovalPipeline
    {
        public virtual long Id { get; set; }

        public virtual int MakerId { get; set; }

        public virtual int? CheckerId { get; set; }

        public virtual DateTime? CreationDate { get; set; }

        public virtual DateTime? CheckingDate { get; set; }

        public virtual long BankId { get; set; }

        public virtual int ActionType { get; set; }

        public virtual int Status { get; set; }

        public virtual int OperationType { get; set; }

        public virtual string RejectReason { get; set; }

        public virtual string SerializedRequest { get; set; }

        public virtual string OldDataUpdateSerialized { get; set; }

        public virtual long? ParentId { get; set; }

        public virtual string MagicField { get; set; }
    }
}
