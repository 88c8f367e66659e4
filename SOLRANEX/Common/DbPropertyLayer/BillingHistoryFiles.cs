/*
 * Stores a billing file's content and serialized data for one settlement date and settlement type,
 * with an optional bank, an invoice number and no Id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BillingHistoryFiles
    {
        public virtual long? BankId { get; set; }

        public virtual string FileContent { get; set; }

        public virtual string FileDataSerialized { get; set; }

        public virtual DateTime SettlementDate { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual int SettlementTypeId { get; set; }

        public virtual string InvoiceNumber { get; set; }
    }
}
