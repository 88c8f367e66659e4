namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Tells the invoice host that the payer of a payment order pays on delivery, with the delivery's details.
    /// </summary>
    public class PayOnDeliveryExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// Text here, while the other order messages carry OrderId as a long.
        /// </summary>
        public string OrderId { get; set; }
        public string NotificationValue { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string PreferredDate { get; set; }
    }
}
