using System.Collections.Generic;

namespace DAL
{
    public class Biller
    {
        public Biller()
        {
            Invoices = new HashSet<Invoice>();
            BillerPayments = new HashSet<BillerPayment>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }
        public long MerchantId { get; set; }
        public int? TenantId { get; set; }
        public long? CreatorUserId { get; set; }

        public virtual ICollection<Invoice> Invoices { get; set; }
        public virtual ICollection<BillerPayment> BillerPayments { get; set; }
    }
}
