using System;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// An invoice due as the invoice host returns it.
    /// </summary>
    public class InvoiceExData
    {
        public string InvoiceNo { get; set; }
        /// <summary>
        /// Currency is a string here but int in the order messages.
        /// </summary>
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public DateTime DueDate { get; set; }
        /// <summary>
        /// When false, the whole Amount has to be paid.
        /// </summary>
        public bool AllowPartialPayment { get; set; }
        public string DisplayData { get; set; }
        public string Title { get; set; }
        public string ValidationMsg { get; set; }
    }
}
