/*
 * One row of a bulk approval batch, linked to its BulkApprovalMaster by id, with its row number,
 * status and validation and insertion messages.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkApprovalDetails
    {
        public virtual long Id { get; set; }

        public virtual long BulkApprovalMasterId { get; set; }

        public virtual string ValidationMessage { get; set; }

        public virtual string InsertionMessage { get; set; }

        public virtual int RecordStatus { get; set; }

        public virtual DateTime? CreateDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual int RowNum { get; set; }

        /// <summary>
        /// Held as a decimal, unlike the long ids in this class.
        /// </summary>
        public virtual decimal ApprovalId { get; set; }
    }
}
