namespace INVCHost
{
    /// <summary>Invoice states as InvoiceNotify names them (Invoice.Status): the values of InvoiceStatusEnum.</summary>
    public enum InvoiceStatus
    {
        UnPaid = InvoiceStatusEnum.Unpaid,
        Paid = InvoiceStatusEnum.Paid,
        Partial = InvoiceStatusEnum.PartiallyPaid
    }
}
