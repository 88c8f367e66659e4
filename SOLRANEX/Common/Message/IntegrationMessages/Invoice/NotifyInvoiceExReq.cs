/*
 * Tells the invoice host of an invoice paid on a terminal: the service and fields that identify
 * the customer, the amount, method and outcome, and the payment's references.
 */
using System.Collections.Generic;
using Common.Constants;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Tells the invoice host that an invoice was paid on a terminal.
    /// </summary>
    public class NotifyInvoiceExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// MerchantId and TerminalId are strings here, unlike the long ids of other invoice
        /// requests.
        /// </summary>
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public long ServiceId { get; set; }
        /// <summary>
        /// Holds FieldExData entries with the values entered for the service's fields, as
        /// FetchInvoiceExReq does.
        /// </summary>
        public List<FieldExData> Fields { get; set; }
        public List<ServiceExData> Services { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public InvoicePaymentMethod PaymentMethod { get; set; }
        public int StatusCode { get; set; }
        public string TransactionRefNo { get; set; }
        public string InvoiceNumber { get; set; }
        public string CheqNum { get; set; }
        public string SystemTraceNum { get; set; }
    }
}
