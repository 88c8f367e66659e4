/*
 * Holds one currency row and the invoices, order payments and payments that reference it.
 */
using System.Collections.Generic;

namespace DAL
{
    public class Currency
    {
        /// <summary>
        /// Starts each collection as an empty HashSet so a new Currency can take related rows
        /// without null checks.
        /// </summary>
        public Currency()
        {
            Invoices = new HashSet<Invoice>();
            OrderPayments = new HashSet<OrderPayment>();
            Payments = new HashSet<Payment>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public long Code { get; set; }
        public int DecimalPlace { get; set; }
        public string NameAr { get; set; }

        public virtual ICollection<Invoice> Invoices { get; set; }
        public virtual ICollection<OrderPayment> OrderPayments { get; set; }
        public virtual ICollection<Payment> Payments { get; set; }
    }
}
