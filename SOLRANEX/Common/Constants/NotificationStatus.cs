namespace Common.Constants
{
    /// <summary>
    /// Result of notifying a merchant of a transaction (values of TxnNotificationStatus).
    /// </summary>
    public enum NotificationStatus
    {
        /// <summary>
        /// Values come from TxnNotificationStatus; NA is NotApplicable there.
        /// </summary>
        NA = TxnNotificationStatus.NotApplicable,
        MerchantSent = TxnNotificationStatus.NotificationSent,
        MerchantFailed = TxnNotificationStatus.NotificationFailed
    }
}
