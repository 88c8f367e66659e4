using Common.Constants;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A payment order: its amount, currency, payer, biller reference and status.
    /// </summary>
    public class OrderDetailsInqExternalRes : InvoiceCloudResponseBase
    {
        public long Id { get; set; }
        public string PayerName { get; set; }
        public string BillerRefNumber { get; set; }
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        public OrderStatus OrderStatus { get; set; }
    }
}
