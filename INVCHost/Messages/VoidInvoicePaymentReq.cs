/*
 * Request to void an invoice payment. It is identified by transaction, network and trace
 * references and by invoice and cheque numbers, and carries the amount, currency and payment
 * method. The reply returns a reference number, extra information, the invoice number and three
 * references, matching those in FetchInvoiceRes.
 */
using Common.Constants;

namespace INVCHost.Messages
{
    public class VoidInvoicePaymentReq : ServiceBaseRequest
    {
        public long MerchantId { get; set; }
        public string TerminalId { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string TransactionRefNo { get; set; }
        public string NetworkReferenceNumber { get; set; }
        public InvoicePaymentMethod PaymentMethod { get; set; }
        public int BraroNiaRefNo { get; set; }
        public string InvoiceNumber { get; set; }
        public string CheqNum { get; set; }
        public string SystemTraceNum { get; set; }
        public bool OnlyApplyBusinessRoles { get; set; }
    }

    public class VoidInvoicePaymentRes : ServiceBaseResponse
    {
        public string ReferenceNumber { get; set; }
        public string ExtraInformation { get; set; }
        public string InvoiceNumber { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string Reference3 { get; set; }
    }
}
