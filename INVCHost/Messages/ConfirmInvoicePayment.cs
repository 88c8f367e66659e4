/*
 * Request to confirm an invoice payment for a merchant, biller and service. It sends the invoice
 * amount, a total amount and the entered field values, and the reply returns display data for the
 * invoice.
 */
using System.Collections.Generic;

namespace INVCHost.Messages
{
    public class ConfirmInvoicePayment :  ServiceBaseRequest
    {
        public long MerchantId { get; set; }
        public long ServiceId { get; set; }
        public long BillerId { get; set; }
        public decimal InvoiceAmount { get; set; }
        public decimal InvoiceTotalAmount { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// Only the id, name and value of each field travel back, which is the FieldRecBase part of
        /// the catalogue's FieldRec.
        /// </summary>
        public List<FieldRecBase> Fields { get; set; }
    }

    public class ConfirmInvoicePaymentRes : ServiceBaseResponse
    {
        public List<InvoiceDisplayData> DisplayData { get; set; }
    }
}
