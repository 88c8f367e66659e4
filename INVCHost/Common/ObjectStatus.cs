namespace INVCHost
{
    /// <summary>Invoice states as the invoice inquiry names them (Invoice.Status): the values of InvoiceStatusEnum.</summary>
    public enum ObjectStatus
    {
        Active = InvoiceStatusEnum.Unpaid,
        Paid = InvoiceStatusEnum.Paid,
        PartialPaid = InvoiceStatusEnum.PartiallyPaid
    }
}
