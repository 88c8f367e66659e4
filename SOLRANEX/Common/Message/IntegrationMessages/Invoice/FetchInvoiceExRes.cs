using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// The customer's invoices due, name and references, and the service they belong to.
    /// </summary>
    public class FetchInvoiceExRes : InvoiceCloudResponseBase
    {
        public List<InvoiceExData> Invoices { get; set; }
        public string AccountName { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string Reference3 { get; set; }
        public long ServiceId { get; set; }
        /// <summary>
        /// This counts all invoices, not just this page. With PageSize 10 and 25 in total there are
        /// 3 pages.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
