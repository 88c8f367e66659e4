/*
 * A payment recorded against a single invoice, with its amount, method, currency, system and
 * network references, trace number and terminal id.
 */
using System;

namespace DAL
{
    public class Payment
    {
        public int Id { get; set; }
        public int InvoiceId { get; set; }
        public decimal Amount { get; set; }
        public DateTime PaidDate { get; set; }
        public int PaymentMethodId { get; set; }
        public int CurrencyId { get; set; }
        public string SystemReferenceNumber { get; set; }
        public string NetworkReferenceNumber { get; set; }
        public string TraceNumber { get; set; }
        public string TerminalId { get; set; }
        /// <summary>
        /// Free-text extra details, with a second text in ExtraInformationAr.
        /// </summary>
        public string ExtraInformation { get; set; }
        public string ExtraInformationAr { get; set; }
        /// <summary>
        /// Nullable, unlike InvoiceId, so a payment may carry no tenant.
        /// </summary>
        public int? TenantId { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }

        public virtual Invoice Invoice { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
    }
}
