/*
 * An invoice account entity: a name, three reference numbers, a tenant, a soft-delete flag and
 * creation audit fields, with the invoices raised against it.
 */
using System;
using System.Collections.Generic;

namespace DAL
{
    public class Account
    {
        public Account()
        {
            // Starting with an empty set lets a new account take invoices without a null check.
            Invoices = new HashSet<Invoice>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string ReferenceNumber1 { get; set; }
        public string ReferenceNumber2 { get; set; }
        public string ReferenceNumber3 { get; set; }
        public int TenantId { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }

        public virtual ICollection<Invoice> Invoices { get; set; }
    }
}
