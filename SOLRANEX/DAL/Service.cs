/*
 * A service that a biller offers, with an amount, an external id and an optional parent service,
 * plus the fields it asks for through ServiceField.
 */
using System.Collections.Generic;

namespace DAL
{
    public class Service
    {
        public Service()
        {
            ServiceFields = new HashSet<ServiceField>();
        }

        public long Id { get; set; }
        public int BillerId { get; set; }
        /// <summary>
        /// Null for a service that has no parent.
        /// </summary>
        public long? ParentServiceId { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }
        public string ExternalServiceId { get; set; }
        public decimal Amount { get; set; }
        public bool IsDeleted { get; set; }

        public virtual Biller Biller { get; set; }
        public virtual ICollection<ServiceField> ServiceFields { get; set; }
    }
}
