namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// The invoice host's new payment order: its id, key (POID), pay link and the QR of its wallet payment.
    /// </summary>
    public class InitiateOrderExRes : InvoiceCloudResponseBase
    {
        public long OrderId { get; set; }
        /// <summary>
        /// OrderRefId is the string key; ConfirmPaymentOrderExternalReq calls that key OrderId.
        /// </summary>
        public string OrderRefId { get; set; }
        public string OrderURL { get; set; }
        public string ISOQR { get; set; }
    }
}
