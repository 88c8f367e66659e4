/*
 * One invoice payment in a page of InvoicePaymentsSearchExRes: when it was paid, how much, by
 * which method, its references and the paying account.
 */
using System;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// An invoice payment as the invoice host returns it.
    /// </summary>
    public class InvoicePaymentsSearchExModel
    {
        public int Id { get; set; }
        public DateTime PaidDate { get; set; }
        public decimal Amount { get; set; }
        public string SystemReferenceNumber { get; set; }
        public string NetworkReferenceNumber { get; set; }
        /// <summary>
        /// PaymentMethod and Currency are plain numbers here, whereas NotifyInvoiceExReq uses the
        /// InvoicePaymentMethod enum and a currency string.
        /// </summary>
        public int PaymentMethod { get; set; }
        public long Currency { get; set; }
        public long InvoiceNumber { get; set; }
        public string ExtraInformation { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
    }
}
