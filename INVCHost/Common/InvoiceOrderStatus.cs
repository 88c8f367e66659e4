using Common.Constants;

namespace INVCHost
{
    /// <summary>
    /// Payment order states of the order notifications (InvoiceOrder.OrderStatus): the values of OrderPaymentStatus, and
    /// PendingDelivery for an order the payer chose to pay on delivery (still awaiting its payment).
    /// </summary>
    public enum InvoiceOrderStatus
    {
        Pending = OrderPaymentStatus.Pending,
        Pending2 = OrderPaymentStatus.PartiallyPaid,
        Paid = OrderPaymentStatus.Paid,
        PendingDelivery = 8
    }
}
