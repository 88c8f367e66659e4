/*
 * Reply to an invoice inquiry: invoice number, amount and total amount, and lines for display.
 */
using System.Collections.Generic;
using System.Web;

namespace INVCHost.Messages
{
    public class InvoiceInqRes : ServiceBaseResponse
    {
        public decimal InvoiceAmount { get; set; }
        public decimal InvoiceTotalAmount { get; set; }
        public string InvoiceNumber { get; set; }

        public List<InvoiceDisplayData> DisplayData { get; set; }
    }

    /// <summary>
    /// One labelled line shown to the payer, a title with its information.
    /// </summary>
    public class InvoiceDisplayData
    {
        public string Title { get; set; }
        public string Information { get; set; }
    }
}
