using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Points at a bulk merchant, terminal or approval master through three nullable ids, with a
    /// status, an OnSpot flag and creation and update times.
    /// </summary>
    public class BulkActions
    {
        public virtual int Id { get; set; }

        public virtual long? BulkMerchantMasterId { get; set; }

        public virtual long? BulkTerminalMasterId { get; set; }

        public virtual long? BulkApprovalMasterId { get; set; }

        public virtual DateTime CreationDate { get; set; }

        public virtual DateTime? UpdatedDate { get; set; }

        public virtual int StatusId { get; set; }

        public virtual bool OnSpot { get; set; }
    }
}
