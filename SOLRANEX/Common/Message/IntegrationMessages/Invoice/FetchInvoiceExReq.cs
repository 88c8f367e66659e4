using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for the invoices of a biller service's customer (or the first service's), a page at a time.
    /// </summary>
    public class FetchInvoiceExReq : InvoiceCloudRequestBase
    {
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public long ServiceId { get; set; }
        /// <summary>
        /// With this set, the host picks the first service. The answer's ServiceId then says which
        /// service was used.
        /// </summary>
        public bool GetFirstService { get; set; }
        public List<FieldExData> Fields { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
