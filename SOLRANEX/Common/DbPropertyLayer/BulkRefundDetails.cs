/*
 * One row of a bulk refund file, linked to BulkRefundMaster by id: the system reference and
 * amount, a reason, optional merchant and terminal ids, a status and a message.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkRefundDetails
    {
        public virtual long Id { get; set; }

        public virtual long BulkRefundMasterId { get; set; }

        public virtual string SystemReference { get; set; }

        public virtual decimal TransactionAmount { get; set; }

        public virtual string RefundReason { get; set; }

        /// <summary>
        /// Decimal and nullable, like TerminalId.
        /// </summary>
        public virtual decimal? MerchantId { get; set; }

        public virtual decimal? TerminalId { get; set; }

        public virtual string Message { get; set; }

        public virtual int Status { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual int RowNum { get; set; }

        public virtual string ExternalTxnId { get; set; }
    }
}
