namespace Common.Constants
{
    /// <summary>
    /// Status of one pipeline of a bulk approval file as the bulk save sets it; the values of BulkApprovalDetailsStatus.
    /// </summary>
    public enum BulkDetailsStatusEnum
    {
        /// <summary>
        /// AbortingBulkdDetails carries Saving's number (1), so a detail marked aborting reads as
        /// Saving.
        /// </summary>
        AbortingBulkdDetails = (int)BulkApprovalDetailsStatus.Saving,
        ErrorBulkdDetails = (int)BulkApprovalDetailsStatus.Error,
        SuccessBulkdDetails = (int)BulkApprovalDetailsStatus.Saved
    }
}
