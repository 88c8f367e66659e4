/*
 * Request that confirms a payment order. It carries the order id as a string next to a numeric
 * OrderRefId, plus payment and receipt references and payer details. The response has no fields of
 * its own.
 */
namespace INVCHost.Messages
{
    public class ConfirmPaymentOrderReq : ServiceBaseRequest
    {
        public string OrderId { get; set; }
        public long OrderRefId { get; set; }
        public string PaymentRefNumber { get; set; }
        public string BraroNiaTxnSource { get; set; }
        public string MerchantEmail { get; set; }
        public string PayerName { get; set; }
        public string ReceiptNo { get; set; }
        public string PaymentMethod { get; set; }
        /// <summary>
        /// Nullable, so a confirmation can omit this reference number.
        /// </summary>
        public long? BraroNiaRefNo { get; set; }
    }

    public class ConfirmPaymentOrderRes : ServiceBaseResponse
    {
    }
}
