namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for the payment code of a payment order, sent to the payer's notification value.
    /// </summary>
    public class GetYallaCodeExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// OrderId is int here though other order ids are long, so values above 2,147,483,647 do
        /// not fit.
        /// </summary>
        public int OrderId { get; set; }
        public string NotificationValue { get; set; }
        public string PayerName { get; set; }
    }
}
