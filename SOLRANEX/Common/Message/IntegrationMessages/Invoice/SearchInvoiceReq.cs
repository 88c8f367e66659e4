using System;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Searches the invoices paid on a terminal between two dates, by invoice number or customer mobile.
    /// </summary>
    public class SearchInvoiceReq : InvoiceCloudRequestBase
    {
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        /// <summary>
        /// Dates are DateTime here, unlike the text dates of InvoicePaymentsSearchExReq.
        /// </summary>
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public int NumberOfDays { get; set; }
        public string InvoiceNo { get; set; }
        /// <summary>
        /// Nullable, so an unset status differs from a status of 0.
        /// </summary>
        public int? Status { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public bool UseMobile { get; set; }
        public string Mobile { get; set; }
    }
}
