/*
 * Records one request raised for a merchant, optionally for a branch or terminal node: its type,
 * time, details and severity, whether it is handled, and who closed it, when and with what
 * comments; every field but Id is nullable.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MerchantRequest
    {
        public virtual long Id { get; set; }

        public virtual int? RequestTypeId { get; set; }

        public virtual DateTime? RequestDateTime { get; set; }

        public virtual long? MerchantRefId { get; set; }

        public virtual long? MerchantBranchId { get; set; }

        public virtual bool? IsHandled { get; set; }

        public virtual string Details { get; set; }

        public virtual DateTime? CloseDate { get; set; }

        public virtual string ClosedBy { get; set; }

        public virtual string Comments { get; set; }

        public virtual long? TerminalNodeId { get; set; }

        public virtual int? SeverityTypeId { get; set; }

        public virtual long? CreatorId { get; set; }
    }
}
