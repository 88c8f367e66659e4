/*
 * A one-time code issued for an invoice order, valid until ExpireDate.
 */
using System;

namespace DAL
{
    public class Otp
    {
        public int Id { get; set; }
        public int InvoiceOrderId { get; set; }
        public string Code { get; set; }
        public DateTime ExpireDate { get; set; }

        public virtual InvoiceOrder InvoiceOrder { get; set; }
    }
}
