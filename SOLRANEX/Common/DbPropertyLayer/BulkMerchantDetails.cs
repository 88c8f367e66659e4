/*
 * One row of a bulk merchant file, linked to BulkMerchantMaster by id, with its row number,
 * status, messages and a nullable merchant reference.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkMerchantDetails
    {
        public virtual long Id { get; set; }

        public virtual long BulkMerchantMasterId { get; set; }

        /// <summary>
        /// The row's merchant held as a single string, beside a separate MerchantName.
        /// </summary>
        public virtual string MerchantObj { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual string ValidationMessage { get; set; }

        public virtual string InsertionMessage { get; set; }

        public virtual int RecordStatus { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual int RowNum { get; set; }

        public virtual long? MerchantRefId { get; set; }
    }
}
