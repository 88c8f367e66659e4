namespace Common.Constants
{
    /// <summary>
    /// State of the notification of a transaction to the merchant's (and aggregator's) notify URL, stored in Transaction.Reported.
    /// A higher value is a worse state, so the worst of the principal and aggregator results is kept.
    /// </summary>
    public enum TxnNotificationStatus
    {
        NotApplicable = 0,
        NotificationNA = NotApplicable,
        NotificationSent = 1,
        /// <summary>
        /// Failed must stay the highest value, because the worse of the principal and aggregator
        /// results is the larger value.
        /// </summary>
        NotificationFailed = 2
    }
}
