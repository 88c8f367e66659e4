using Common.Constants;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host to cancel a payment order or set its status.
    /// </summary>
    public class CancelPaymentOrderExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// Both the numeric id and the string key are sent, and either may identify the order.
        /// </summary>
        public long OrderId { get; set; }
        public string OrderKey { get; set; }
        public OrderPaymentStatus Status { get; set; }
    }
}
