namespace Common.Constants
{
    /// <summary>
    /// Status of a system user (UserProfile.Status).
    /// </summary>
    public enum UserStatus
    {
        /// <summary>
        /// The status is stored by number, so renumbering changes what existing users read as.
        /// </summary>
        Active = 1,
        InActive = 2,
        Locked = 3,
        Deleted = 4,
        PendingApproval = 5,
        RejectedApproval = 6,
        WaitingPasswordChange = 7
    }
}
