using System.Collections.Generic;
using INVCHost.Messages;

namespace INVCHost.Adaptors
{
    /// <summary>A biller adapter's answer to an inquiry: the account and its (paged) invoices.</summary>
    public class AdapterInquireRes
    {
        public string AccountName { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string Reference3 { get; set; }
        public List<InvoiceData> Invoices { get; set; }
        public int TotalCount { get; set; }
    }
}
