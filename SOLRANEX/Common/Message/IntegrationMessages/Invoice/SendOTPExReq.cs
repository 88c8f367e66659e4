namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host to send the payer of a payment order (by its key, the POID) a one-time code by SMS.
    /// </summary>
    public class SendOTPExReq : InvoiceCloudRequestBase
    {
        public string POID { get; set; }
        public string MobileNumber { get; set; }
        public string MerchantName { get; set; }
        /// <summary>
        /// A numeric code, as in OrderDetailsInqExternalRes, not text as in NotifyInvoiceExReq.
        /// </summary>
        public int Currency { get; set; }
        public decimal Amount { get; set; }
    }
}
