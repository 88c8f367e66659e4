/*
 * Models one invoice that a biller issues to an account in a given currency, with its amount, fee
 * and paid figures, status, dates, deletion and audit fields, and its payments. TotalAmount
 * derives the balance still owed from the three stored amounts.
 */
using System;
using System.Collections.Generic;

namespace DAL
{
    public class Invoice
    {
        public Invoice()
        {
            // Payments starts as an empty set, not null, so payments can be added to a new invoice
            // at once.
            Payments = new HashSet<Payment>();
        }

        public int Id { get; set; }
        public long Number { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AdditionalFees { get; set; }
        public int Status { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public bool IsPartiallyAllowed { get; set; }
        public int BillerId { get; set; }
        public string ExtraInformation { get; set; }
        public string ExtraInformationAr { get; set; }
        public int AccountId { get; set; }
        public string ChargeType { get; set; }
        public int CurrencyId { get; set; }
        public int TenantId { get; set; }
        public bool IsDeleted { get; set; }
        public long? DeleterUserId { get; set; }
        public DateTime? DeletionTime { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public long? LastModifierUserId { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }

        public virtual Account Account { get; set; }
        public virtual Biller Biller { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual ICollection<Payment> Payments { get; set; }

        /// <summary>What is left to pay: the amount and its fees less what was paid.</summary>
        public decimal TotalAmount()
        {
            // For example, Amount 100, AdditionalFees 5 and AmountPaid 30 give 75. Nothing clamps
            // the result, so an AmountPaid above the amount plus fees yields a negative value.
            return Amount + AdditionalFees - AmountPaid;
        }
    }
}
