namespace INVCHost
{
    /// <summary>State of an invoice (Invoice.Status).</summary>
    public enum InvoiceStatusEnum
    {
        Unpaid = 0,
        Paid = 1,
        PartiallyPaid = 2,
        Partial = PartiallyPaid
    }
}
