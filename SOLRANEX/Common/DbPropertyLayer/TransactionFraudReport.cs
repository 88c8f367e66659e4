/*
 * Maps one reported transaction. Every field except ID is nullable, so any of them may come back
 * empty.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class TransactionFraudReport
    {
        public virtual long ID { get; set; }
        public virtual int? MerchantRefId { get; set; }
        public virtual string MerchantName { get; set; }
        public virtual string CardNo { get; set; }
        public virtual decimal? Amount { get; set; }
        public virtual DateTime? Date { get; set; }
    }
}
