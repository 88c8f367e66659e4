/*
 * One row of a bulk terminal file, linked to BulkTerminalMaster by id, with its row number,
 * status, messages and a nullable decimal terminal id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkTerminalDetails
    {
        public virtual long Id { get; set; }

        public virtual long BulkTerminalMasterId { get; set; }

        /// <summary>
        /// The row's terminal data held as one string.
        /// </summary>
        public virtual string TerminalObj { get; set; }

        public virtual string ValidationMessage { get; set; }

        public virtual string InsertionMessage { get; set; }

        public virtual int RecordStatus { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual int RowNum { get; set; }

        public virtual decimal? TerminalID { get; set; }
    }
}
