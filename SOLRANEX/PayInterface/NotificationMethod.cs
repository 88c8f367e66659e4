namespace PayInterface
{
    /// <summary>
    /// How the payer of a payment order is notified (the order's NotificationMethod; NotificationValue holds the number or address).
    /// </summary>
    public enum NotificationMethod
    {
        None = 0,
        Mobile = 1,
        SMS = Mobile,
        eMail = 2,
        Email = eMail
    }
}
