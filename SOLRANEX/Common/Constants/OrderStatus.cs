namespace Common.Constants
{
    /// <summary>
    /// Status of a payment order as the invoice host (INVCHost) reports it; same numbers as OrderPaymentStatus.
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// There is no 2; partial payment is only named in OrderPaymentStatus.
        /// </summary>
        NotPaid = 0,
        Paid = 1,
        Expired = 3,
        ExpiredButPartiallyPaid = 4,
        Refunded = 5
    }
}
