/*
 * Paged invoice lookup. The request inherits page, size and sort settings from InvoiceSearchBase,
 * and adds the merchant, service and terminal, the entered field values, an invoice number and an
 * amount. The reply lists the matching invoices, each with a due date, a partial-payment flag and
 * a validation message. It also returns the account name, three reference strings and a TotalCount
 * kept apart from the list.
 */
using Common.Constants;
using System;
using System.Collections.Generic;

namespace INVCHost.Messages
{
    public class FetchInvoiceReq : InvoiceSearchBase
    {
        public long MerchantId { get; set; }
        public long ServiceId { get; set; }
        /// <summary>
        /// Uses the same FieldData shape that FetchBillerRes lists for each service.
        /// </summary>
        public List<FieldData> Fields { get; set; }
        public string TerminalId { get; set; }
        public string InvoiceNumber { get; set; }
        public bool ApplyBusinessRoles { get; set; }
        public decimal Amount { get; set; }
        public List<ServiceData> Services { get; set; }
    }

    public class FetchInvoiceRes : ServiceBaseResponse
    {
        public List<InvoiceData> Invoices { get; set; }
        public string AccountName { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string Reference3 { get; set; }
        public int TotalCount { get; set; }
    }

    public class InvoiceData
    {
        public string InvoiceNo { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// DateTime is not nullable here, so an invoice with no due date set would carry
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DueDate { get; set; }
        public bool AllowPartialPayment { get; set; }
        public string DisplayData { get; set; }
        public string Title { get; set; }
        public string ValidationMsg { get; set; }
    }
}
