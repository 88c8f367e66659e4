/*
 * Carries an invoice inquiry to a biller adapter's Inquire: merchant, service, the request's field
 * values, invoice number and amount.
 */
using System.Collections.Generic;
using INVCHost.Messages;

namespace INVCHost.Adaptors
{
    /// <summary>An invoice inquiry handed to a biller's adapter (from FetchInvoice).</summary>
    public class AdapterInquireReq
    {
        public long MerchantId { get; set; }
        public long ServiceId { get; set; }
        /// <summary>
        /// Field values keyed by field id; BaseAdapter.GetFieldValue picks one out by the service
        /// field's name.
        /// </summary>
        public List<FieldData> Fields { get; set; }
        public string TerminalId { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal Amount { get; set; }
        public bool ApplyBusinessRoles { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
