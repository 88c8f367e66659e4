namespace Common.Constants
{
    /// <summary>
    /// Status of a queued bulk action (BulkActions.StatusId).
    /// </summary>
    public enum BulkActionStatus
    {
        /// <summary>
        /// Starts at 1; a zero StatusId matches no status.
        /// </summary>
        Pending = 1,
        Successed = 2,
        SuccessWithErrors = 3,
        Failed = 4,
        ErrorInSave = 5
    }
}
