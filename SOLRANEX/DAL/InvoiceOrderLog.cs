/*
 * A log row for an invoice order that records a Domain string, the log date and the row's creation
 * time.
 */
using System;

namespace DAL
{
    public class InvoiceOrderLog
    {
        public int Id { get; set; }
        public int InvoiceOrderId { get; set; }
        public string Domain { get; set; }
        public DateTime LogDate { get; set; }
        public DateTime CreationTime { get; set; }

        public virtual InvoiceOrder InvoiceOrder { get; set; }
    }
}
