namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Tells the invoice host that a payment order was paid, with the payment's reference and source.
    /// </summary>
    public class ConfirmPaymentOrderExternalReq : InvoiceCloudRequestBase
    {
        public long OrderRefId { get; set; }
        public string PaymentRefNumber { get; set; }
        public string BraroNiaTxnSource { get; set; }
    }
}
