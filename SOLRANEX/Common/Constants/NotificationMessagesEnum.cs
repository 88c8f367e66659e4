namespace Common.Constants
{
    /// <summary>
    /// Kinds of the text of a transaction notification to a merchant or terminal user.
    /// </summary>
    public enum NotificationMessagesEnum
    {
        /// <summary>
        /// No member is 0, so a default value names no kind.
        /// </summary>
        To = 1,
        From = 2,
        MoneyTransfer = 3,
        OnlineSaleAndVerify = 4
    }
}
