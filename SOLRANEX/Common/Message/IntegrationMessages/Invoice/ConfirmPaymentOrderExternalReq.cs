namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Tells the invoice host that a payment order (by id, OrderRefId, or by key, OrderId) was paid, with the payment's
    /// reference and source; MerchantEmail is told of the payment too.
    /// </summary>
    public class ConfirmPaymentOrderExternalReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// OrderId here is the string key and OrderRefId the numeric id, the reverse of
        /// InitiateOrderExRes.
        /// </summary>
        public string OrderId { get; set; }
        public long OrderRefId { get; set; }
        public string MerchantEmail { get; set; }
        public string PayerName { get; set; }
        public string PaymentRefNumber { get; set; }
        public string BraroNiaTxnSource { get; set; }
    }
}
