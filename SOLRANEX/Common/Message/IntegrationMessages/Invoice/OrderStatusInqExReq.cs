using System;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host the status of a payment order (hmac over OrderId and TxnDateTime).
    /// </summary>
    public class OrderStatusInqExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// The only field of its own; everything else comes from InvoiceCloudRequestBase.
        /// </summary>
        public long OrderId { get; set; }
    }
}
