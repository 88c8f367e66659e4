/*
 * The invoice host's answer with a terminal's last open payment order, plus the Success, Message
 * and ErrorTicket fields of InvoiceCloudResponseBase.
 */
using System;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A terminal's last open payment order.
    /// </summary>
    public class GetLastOrderExRes : InvoiceCloudResponseBase
    {
        public long TerminalId { get; set; }
        /// <summary>
        /// MerchantId is decimal here, as in InitiateOrderExReq, while TerminalId and OrderId are
        /// long.
        /// </summary>
        public decimal MerchantId { get; set; }
        public long OrderId { get; set; }
        public string PayerName { get; set; }
        public string BillerRefNumber { get; set; }
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        public int PaymentMethod { get; set; }
        public string TxnDateTime { get; set; }
    }
}
