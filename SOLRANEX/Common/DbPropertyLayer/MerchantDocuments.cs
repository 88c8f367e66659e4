/*
 * Records one document file of a merchant by path and name, with creation and last-update dates
 * and a soft-delete flag.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MerchantDocuments
    {
        public virtual long DocumentId { get; set; }

        public virtual long MerchantRefID { get; set; }

        public virtual string FilePath { get; set; }

        public virtual string FileName { get; set; }

        public virtual DateTime CreationDate { get; set; }

        public virtual DateTime? LastUpdateDate { get; set; }

        public virtual bool IsDeleted { get; set; }
    }
}
