using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A page of paid invoices and where it stands among all.
    /// </summary>
    public class SearchInvoiceRes : InvoiceCloudResponseBase
    {
        public List<SearchInvoiceData> Invoices { get; set; }
        /// <summary>
        /// Paging values are taken as given; none is worked out from Invoices here.
        /// </summary>
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int TotalPagesNum { get; set; }
        public int TotalRows { get; set; }
        public bool HasPreviousPage { get; set; }
        public bool HasNextPage { get; set; }
    }
}
