using System;

namespace Common.DbPropertyLayer
{
    /// <summary>One request to pay of a bulk request-to-pay file: its receiver's wallet, amount (minor units) and outcome.</summary>
    public class BulkR2PDetails
    {
        public virtual long Id { get; set; }
        public virtual long BulkR2PMasterId { get; set; }
        public virtual string ReceiverId { get; set; }
        /// <summary>
        /// In minor units, so with two decimal places 10.50 is stored as 1050.
        /// </summary>
        public virtual long TransactionAmount { get; set; }
        public virtual string ValidationMessage { get; set; }
        public virtual string InsertionMessage { get; set; }
        public virtual int RecordStatus { get; set; }
        public virtual int RowNum { get; set; }
        /// <summary>
        /// Nullable, so it stays null until a transaction id is set.
        /// </summary>
        public virtual long? TransactionId { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual DateTime? UpdateDate { get; set; }
    }
}
