/*
 * One row of a bulk dispute file, linked to BulkDisputeMaster by id: the merchant it names, an
 * amount with a credit flag, a reason, its status and messages.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BulkDisputeDetails
    {
        public virtual long Id { get; set; }

        public virtual long BulkDisputeMasterId { get; set; }

        /// <summary>
        /// MerchantId and MerchantRefId are both nullable, so a row may carry either, both or
        /// neither.
        /// </summary>
        public virtual decimal? MerchantId { get; set; }

        public virtual int? MerchantRefId { get; set; }

        public virtual decimal Amount { get; set; }

        public virtual bool IsCredit { get; set; }

        public virtual string Reason { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime? LastUpdateDate { get; set; }

        public virtual int Status { get; set; }

        public virtual long? ApprovalId { get; set; }

        public virtual string ValidationMessage { get; set; }

        public virtual string InsertionMessage { get; set; }

        public virtual int RowNum { get; set; }
    }
}
