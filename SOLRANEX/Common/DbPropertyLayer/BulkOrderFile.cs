/*
 * Describes one bulk order file of a merchant: name, path and description, a status, counts of
 * successful, failed and total orders, and an error file path.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkOrderFile
    {
        public virtual int Id { get; set; }

        public virtual string FileName { get; set; }

        public virtual string FilePath { get; set; }

        /// <summary>
        /// A plain DateTime, so it reads DateTime.MinValue if never set.
        /// </summary>
        public virtual DateTime CreateionTime { get; set; }

        public virtual int MerchantRefID { get; set; }

        public virtual string FileDescription { get; set; }

        public virtual int Status { get; set; }

        public virtual int SuccessOrderCount { get; set; }

        public virtual int FaildOrderCount { get; set; }

        public virtual int TotalNumberOfOrders { get; set; }

        public virtual string ErrorFilePath { get; set; }
    }
}
