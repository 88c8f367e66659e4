/*
 * A biller's reply to an invoice lookup: status code and message, account holder name, total
 * amount and currency, whether partial payment is allowed, and the individual invoices.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace INVCHost.Messages.External
{
    public class FetchInvoiceExternalRes
    {
        [DataMember]
        public int StatusCode { get; set; }

        [DataMember]
        public string Account_Name { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public string Currency { get; set; }
        [DataMember]
        public bool AllowPartialPayment { get; set; }
        [DataMember]
        public List<BillerInvoiceData> Invoices { get; set; }
    }
}
