using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A batch of a merchant on a terminal (node); Status 1 open, 0 closed (settled).
    /// </summary>
    public class TerminalMerchantBatch
    {
        /// <summary>
        /// Id (long) and BatchId (decimal) are separate fields. OpenDate and CloseDate may be null.
        /// </summary>
        public virtual long Id { get; set; }
        public virtual int NodeId { get; set; }
        public virtual int MerchantRefId { get; set; }
        public virtual decimal BatchId { get; set; }
        public virtual int Status { get; set; }
        public virtual DateTime? OpenDate { get; set; }
        public virtual DateTime? CloseDate { get; set; }
        /// <summary>Who closed the batch (a user or the system closing it from the portal).</summary>
        public virtual string ClosedBy { get; set; }
    }
}
