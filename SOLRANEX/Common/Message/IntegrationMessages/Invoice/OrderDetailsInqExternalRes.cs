/*
 * Holds one payment order as the invoice host returns it, with no logic of its own. The
 * Common.Constants using supplies the OrderStatus enum type of its status field.
 */
using Common.Constants;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A payment order: its amount, currency, payer, biller reference and status.
    /// </summary>
    public class OrderDetailsInqExternalRes : InvoiceCloudResponseBase
    {
        /// <summary>
        /// Id is a long, while MerchantId below is a string, so the two kinds of id are not
        /// interchangeable.
        /// </summary>
        public long Id { get; set; }
        public string PayerName { get; set; }
        public string BillerRefNumber { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Currency, PaymentMethod and NotificationMethod are plain int codes, and this class
        /// defines no meaning for them.
        /// </summary>
        public int Currency { get; set; }
        public OrderStatus OrderStatus { get; set; }
        public string OrderKey { get; set; }
        public string TerminalId { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public int PaymentMethod { get; set; }
        public int NotificationMethod { get; set; }
        public string NotificationValue { get; set; }
        /// <summary>
        /// IsPaid sits beside OrderStatus, and nothing in this class keeps the two in agreement.
        /// </summary>
        public bool IsPaid { get; set; }
        public string CallBackURL { get; set; }
        public string TerminalPublicKey { get; set; }
        /// <summary>
        /// Nothing here checks NumberOfPayment against MaxNumberOfPayment.
        /// </summary>
        public int MaxNumberOfPayment { get; set; }
        public int NumberOfPayment { get; set; }
        public string PayerAddress { get; set; }
        /// <summary>
        /// These dates are strings, so their format is whatever the sender wrote, and they are
        /// never parsed here.
        /// </summary>
        public string PreferredDate { get; set; }
        public string ExpiryDateTime { get; set; }
        public string CreationTime { get; set; }
        public string Description { get; set; }
        public string YallaCode { get; set; }
    }
}
