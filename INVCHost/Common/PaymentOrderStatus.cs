using Common.Constants;

namespace INVCHost
{
    /// <summary>States a new payment order starts in (InvoiceOrder.OrderStatus): the values of OrderPaymentStatus.</summary>
    public enum PaymentOrderStatus
    {
        Pending = OrderPaymentStatus.Pending,
        Template = OrderPaymentStatus.Template
    }
}
