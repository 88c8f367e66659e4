/*
 * Notification sent to a biller about a payment on one of its invoices. It carries the account,
 * invoice, service, biller and terminal identifiers, a status code, amount, currency, payment
 * method, transaction reference, timestamp and hmac.
 */
using System.Runtime.Serialization;

namespace INVCHost.Messages.External
{
    public class InvoiceNotifyServiceExternalReq
    {
        [DataMember]
        public string PS_AccountNo { get; set; }
        [DataMember]
        public string PS_InvoiceNo { get; set; }
        [DataMember]
        public long PS_ServiceId { get; set; }
        [DataMember]
        public long PS_BillerId { get; set; }
        [DataMember]
        public decimal PS_TerminalId { get; set; }
        [DataMember]
        public int PS_StatusCode { get; set; }
        [DataMember]
        public decimal PS_Amount { get; set; }
        [DataMember]
        public string PS_Currency { get; set; }
        /// <summary>
        /// The payment method is an integer code, the same type as
        /// OrderDetailsInqRes.PaymentMethod.
        /// </summary>
        [DataMember]
        public int PS_PaymentMethod { get; set; }
        [DataMember]
        public string PS_TransactionRefNo { get; set; }
        [DataMember]
        public string PS_hmac { get; set; }
        [DataMember]
        public string PS_TxnDateTime { get; set; }
        [DataMember]
        public string PS_BraroNiaRefNo { get; set; }
    }
}
