/*
 * Paging and sort settings shared by FetchInvoiceReq, InvoicePaymentsSearchReq and
 * OrdersSearchReq. All of them default to 0 or null.
 */
namespace INVCHost.Messages
{
    public class InvoiceSearchBase : ServiceBaseRequest
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public string SortCol { get; set; }
        public string SortDir { get; set; }
    }
}
