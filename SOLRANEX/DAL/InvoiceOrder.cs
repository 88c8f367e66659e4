/*
 * Holds one payment order: terminal and merchant ids, amount, expiry, payer and notification
 * details, order key and reference numbers, status, payment counters, deletion and audit fields,
 * plus its logs, order payments and Otp records. Currency and PaymentMethod here are plain int
 * values, not navigation properties to those entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL
{
    public class InvoiceOrder
    {
        /// <summary>
        /// Each collection begins as an empty HashSet so logs, order payments and Otp rows can be
        /// added to a new order directly.
        /// </summary>
        public InvoiceOrder()
        {
            InvoiceOrderLogs = new HashSet<InvoiceOrderLog>();
            OrderPayments = new HashSet<OrderPayment>();
            Otps = new HashSet<Otp>();
        }

        public int Id { get; set; }
        public long? TerminalId { get; set; }
        public decimal? MerchantId { get; set; }
        public string BillerRefNumber { get; set; }
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        public DateTime? ExpiryDateTime { get; set; }
        public int PaymentMethod { get; set; }
        public int NotificationMethod { get; set; }
        public string NotificationValue { get; set; }
        public string OrderKey { get; set; }
        public string PaymentRefNumber { get; set; }
        public DateTime? OpenedOn { get; set; }
        public string TerminalPublicKey { get; set; }
        public string PayerName { get; set; }
        public string RedirectUrl { get; set; }
        public DateTime? PaidDate { get; set; }
        public string MerchantName { get; set; }
        /// <summary>
        /// Only this property is mapped. Setting either it or its alias BraroNiaTxnSource changes
        /// the one stored value.
        /// </summary>
        public string PaySkyTxnSource { get; set; }

        /// <summary>The channel that paid the order (a BraroNiaSource name); the PaySkyTxnSource column.</summary>
        [NotMapped]
        public string BraroNiaTxnSource { get => PaySkyTxnSource; set => PaySkyTxnSource = value; }
        public int OrderStatus { get; set; }
        /// <summary>
        /// TenantId is nullable here, unlike on Invoice, so an order may carry no tenant.
        /// </summary>
        public int? TenantId { get; set; }
        public bool IsDeleted { get; set; }
        public long? DeleterUserId { get; set; }
        public DateTime? DeletionTime { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public long? LastModifierUserId { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
        public int NumberOfPayment { get; set; }
        public int MaxNumberOfPayment { get; set; }
        /// <summary>
        /// Unlike the other optional dates, PreferredDate is non-nullable, so an unset value is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime PreferredDate { get; set; }
        public string PayerAddress { get; set; }
        public string Notes { get; set; }
        public string Description { get; set; }
        public string YallaCode { get; set; }

        public virtual ICollection<InvoiceOrderLog> InvoiceOrderLogs { get; set; }
        public virtual ICollection<OrderPayment> OrderPayments { get; set; }
        public virtual ICollection<Otp> Otps { get; set; }
    }
}
