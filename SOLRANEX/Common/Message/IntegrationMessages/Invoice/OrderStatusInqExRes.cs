namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A payment order's status (text and code), payment reference and source.
    /// </summary>
    public class OrderStatusInqExRes : InvoiceCloudResponseBase
    {
        public bool IsPaid { get; set; }
        /// <summary>
        /// Status as text here, with its number in OrderStatusCode; OrderDetailsInqExternalRes uses
        /// the OrderStatus enum instead.
        /// </summary>
        public string OrderStatus { get; set; }
        public int OrderStatusCode { get; set; }
        public string TransactionRefNo { get; set; }
        public string BraroNiaTxnSource { get; set; }
        public string OrderKey { get; set; }
    }
}
