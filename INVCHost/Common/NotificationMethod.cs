namespace INVCHost
{
    /// <summary>How the payer of a payment order is notified (InvoiceOrder.NotificationMethod).</summary>
    public enum NotificationMethod
    {
        None = 0,
        SMS = 1,
        Email = 2
    }
}
