/*
 * An audit message about one AMS transaction, linking the AMS row (AMSTxnID) to the transaction
 * (TrxnId), with its creation time.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class AMSTransactionsAudit
    {
        public virtual long AMSTransactionAuditId { get; set; }

        public virtual long AMSTxnID { get; set; }

        public virtual string AuditMessage { get; set; }

        public virtual DateTime CreateDateTime { get; set; }

        public virtual long TrxnId { get; set; }
    }
}
