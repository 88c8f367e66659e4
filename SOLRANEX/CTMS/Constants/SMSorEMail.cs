namespace CTMS.Constants
{
    /// <summary>
    /// How a new user or merchant gets his credentials (the NotificationId of the portal's forms).
    /// </summary>
    public enum SMSorEMail
    {
        /// <summary>
        /// Starts at 1, so an unset NotificationId (0) selects neither method.
        /// </summary>
        SMS = 1,
        EMail = 2
    }
}
