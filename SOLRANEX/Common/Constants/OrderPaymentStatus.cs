namespace Common.Constants
{
    /// <summary>
    /// Payment state of an invoice/payment order (InvoiceOrder.OrderStatus); the values follow OrderStatus.
    /// </summary>
    public enum OrderPaymentStatus
    {
        /// <summary>
        /// NA is -1, below Pending's 0, so an unset (0) value reads as Pending.
        /// </summary>
        NA = -1,
        Pending = 0,
        Unpaid = Pending,
        Paid = 1,
        PartiallyPaid = 2,
        PArtialPaid = PartiallyPaid,
        Expired = 3,
        ExpiredButPartiallyPaid = 4,
        Refunded = 5,
        Failed = 6,
        Template = 7
    }
}
