/*
 * Records one audit message on a merchant's balance, with the method and transaction type, and
 * optionally the original transaction's id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class ShadowBalanceAudit
    {
        public virtual int MerchantRefId { get; set; }
        public virtual string AuditMessage { get; set; }
        public virtual DateTime CreateDate { get; set; }
        /// <summary>
        /// OriginalTrxnId is null when there is no original transaction to link to.
        /// </summary>
        public virtual long? OriginalTrxnId { get; set; }
        public virtual int MethodId { get; set; }
        public virtual int TransactionTypeId { get; set; }
    }
}
