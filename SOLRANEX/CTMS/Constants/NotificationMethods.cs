namespace CTMS.Constants
{
    /// <summary>
    /// How a portal user is notified (the user's NotificationMethod): by SMS, by e-mail, by both, or not at all.
    /// </summary>
    public enum NotificationMethods
    {
        NONE = 0,
        SMS = 1,
        EMAIL = 2,
        /// <summary>
        /// BOTH (3) equals SMS | EMAIL numerically: 1 | 2 = 3.
        /// </summary>
        BOTH = 3
    }
}
