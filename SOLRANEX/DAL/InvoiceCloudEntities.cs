using System.Data.Entity;

namespace DAL
{
    /// <summary>
    /// The invoice cloud's Entity Framework 6 context (connection string "InvoiceCloudEntities"): billers with their
    /// services, fields and configurations, accounts, invoices and their payments, payment orders with their payments,
    /// logs and OTPs. The tables exist already (db/), so the context neither creates nor migrates them.
    /// </summary>
    public class InvoiceCloudEntities : DbContext
    {
        /// <summary>
        /// A static constructor runs once, before the first context is built, so every instance
        /// sees the null initializer. Without it EF6 uses its default initializer, which creates a
        /// missing database.
        /// </summary>
        static InvoiceCloudEntities()
        {
            Database.SetInitializer<InvoiceCloudEntities>(null);
        }

        /// <summary>
        /// The name= form makes EF6 take the connection string from the config file and throw if it
        /// is missing, rather than treating the text as a database name.
        /// </summary>
        public InvoiceCloudEntities()
            : base("name=InvoiceCloudEntities")
        {
        }

        public virtual DbSet<Account> Accounts { get; set; }
        public virtual DbSet<Biller> Billers { get; set; }
        public virtual DbSet<BillerCategory> BillerCategories { get; set; }
        public virtual DbSet<BillerConfiguration> BillerConfigurations { get; set; }
        public virtual DbSet<BillerLocalization> BillerLocalizations { get; set; }
        public virtual DbSet<BillerPayment> BillerPayments { get; set; }
        public virtual DbSet<Currency> Currencies { get; set; }
        public virtual DbSet<Field> Fields { get; set; }
        public virtual DbSet<Invoice> Invoices { get; set; }
        public virtual DbSet<InvoiceOrder> InvoiceOrders { get; set; }
        public virtual DbSet<InvoiceOrderLog> InvoiceOrderLogs { get; set; }
        public virtual DbSet<OrderPayment> OrderPayments { get; set; }
        public virtual DbSet<Otp> Otps { get; set; }
        public virtual DbSet<Payment> Payments { get; set; }
        public virtual DbSet<PaymentMethod> PaymentMethods { get; set; }
        public virtual DbSet<Service> Services { get; set; }
        public virtual DbSet<ServiceField> ServiceFields { get; set; }
    }
}
