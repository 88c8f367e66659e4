using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A page of invoice payments and how many there are.
    /// </summary>
    public class InvoicePaymentsSearchExRes : InvoiceCloudResponseBase
    {
        /// <summary>
        /// Has no initialiser, so it is null until set; check before iterating.
        /// </summary>
        public List<InvoicePaymentsSearchExModel> InvoicePaymentsSearchList { get; set; }
        public int TotalCount { get; set; }
    }
}
