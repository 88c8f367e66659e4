/*
 * A payment method with a name, an integer Type and an optional tenant, linked to billers through
 * BillerPayment rows.
 */
using System.Collections.Generic;

namespace DAL
{
    public class PaymentMethod
    {
        public PaymentMethod()
        {
            // Starts empty, so links can be added before the method is saved.
            BillerPayments = new HashSet<BillerPayment>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int? TenantId { get; set; }

        public virtual ICollection<BillerPayment> BillerPayments { get; set; }
    }
}
