/*
 * A payment made against an invoice order: amount, paid date, system and network reference
 * numbers, payment method and currency, with a soft-delete flag and a creation time.
 */
using System;

namespace DAL
{
    public class OrderPayment
    {
        public int Id { get; set; }
        public int InvoiceOrderId { get; set; }
        /// <summary>
        /// Held as decimal, so sums of amounts stay exact.
        /// </summary>
        public decimal Amount { get; set; }
        public DateTime PaidDate { get; set; }
        public string SystemReferenceNumber { get; set; }
        public string NetworkReferenceNumber { get; set; }
        public int PaymentMethodId { get; set; }
        public int CurrencyId { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreationTime { get; set; }

        public virtual InvoiceOrder InvoiceOrder { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
    }
}
