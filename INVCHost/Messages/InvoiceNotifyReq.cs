/*
 * Notice that an invoice payment took place. It carries the merchant, service and terminal, the
 * entered fields and services, the amount and currency, references, a status code and the payment
 * method. The reply returns a reference number, extra information, the invoice number and an SMS
 * receipt text.
 */
using Common.Constants;
using System.Collections.Generic;

namespace INVCHost.Messages
{
    public class InvoiceNotifyReq : ServiceBaseRequest
    {
        public long MerchantId { get; set; }
        public long ServiceId { get; set; }
        public List<FieldData> Fields { get; set; }
        public string TerminalId { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string TransactionRefNo { get; set; }
        public string ReceiptNo { get; set; }
        public int StatusCode { get; set; }
        public InvoicePaymentMethod PaymentMethod { get; set; }
        /// <summary>
        /// Typed as int here, while ConfirmPaymentOrderReq uses a nullable long for the field of
        /// the same name.
        /// </summary>
        public int BraroNiaRefNo { get; set; }
        public string InvoiceNumber { get; set; }
        public string CheqNum { get; set; }
        public string SystemTraceNum { get; set; }
        public List<ServiceData> Services { get; set; }
    }

    public class InvoiceNotifyRes : ServiceBaseResponse
    {
        public string ReferenceNumber { get; set; }
        public string ExtraInformation { get; set; }
        public string InvoiceNumber { get; set; }
        public string SMSReceipt { get; set; }
    }
}
