using System;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// An invoice paid, as the invoice host's invoice search returns it.
    /// </summary>
    public class SearchInvoiceData
    {
        public long txnid { get; set; }
        public string InvoiceNo { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue when unset, as it is not nullable.
        /// </summary>
        public DateTime InsertDate { get; set; }
    }
}
