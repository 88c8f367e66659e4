/*
 * Heads a bulk dispute file: its name and path, a user id, an optional bank, a status, a records
 * count and timestamps.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkDisputeMaster
    {
        public virtual long Id { get; set; }

        public virtual string FileName { get; set; }

        public virtual string FilePath { get; set; }

        public virtual int Status { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime? LastUpdateDate { get; set; }

        public virtual long UserId { get; set; }

        public virtual long? BankId { get; set; }

        public virtual int RecordsCount { get; set; }
    }
}
