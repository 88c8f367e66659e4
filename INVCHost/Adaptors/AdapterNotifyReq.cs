/*
 * Carries a payment to a biller adapter's Notify: what was paid, in which currency and how, with
 * the references that identify the transaction.
 */
using System.Collections.Generic;
using Common.Constants;
using INVCHost.Messages;

namespace INVCHost.Adaptors
{
    /// <summary>A payment handed to a biller's adapter (from InvoiceNotify).</summary>
    public class AdapterNotifyReq
    {
        public long MerchantId { get; set; }
        public long ServiceId { get; set; }
        public List<FieldData> Fields { get; set; }
        public string TerminalId { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public InvoicePaymentMethod PaymentMethod { get; set; }
        public int StatusCode { get; set; }
        public string TransactionRefNo { get; set; }
        public string ReceiptNo { get; set; }
        public int BraroNiaRefNo { get; set; }
        /// <summary>
        /// Another name for BraroNiaRefNo with no storage of its own: setting either changes both,
        /// so a serialized request shows the same number under both names.
        /// </summary>
        public int PaySkyRefNo { get => BraroNiaRefNo; set => BraroNiaRefNo = value; }
        public string CheqNum { get; set; }
        public string SystemTraceNum { get; set; }
    }
}
