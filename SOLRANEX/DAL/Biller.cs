/*
 * A biller entity tied to a merchant id and, optionally, a tenant and a category, owning its
 * invoices, payment links, integration configurations and services.
 */
using System.Collections.Generic;

namespace DAL
{
    public class Biller
    {
        public Biller()
        {
            // Each collection starts as an empty set, so a newly built biller can take children
            // without null checks.
            Invoices = new HashSet<Invoice>();
            BillerPayments = new HashSet<BillerPayment>();
            BillerConfigurations = new HashSet<BillerConfiguration>();
            Services = new HashSet<Service>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }
        public long MerchantId { get; set; }
        public int? TenantId { get; set; }
        public long? CreatorUserId { get; set; }
        /// <summary>
        /// Nullable, so a biller may have no category, and BillerCategory is then null.
        /// </summary>
        public int? BillerCategoryId { get; set; }

        public virtual BillerCategory BillerCategory { get; set; }

        public virtual ICollection<Invoice> Invoices { get; set; }
        public virtual ICollection<BillerPayment> BillerPayments { get; set; }
        public virtual ICollection<BillerConfiguration> BillerConfigurations { get; set; }
        public virtual ICollection<Service> Services { get; set; }
    }
}
