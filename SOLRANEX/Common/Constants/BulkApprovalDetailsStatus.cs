namespace Common.Constants
{
    /// <summary>
    /// Status of one pipeline of a bulk approval file (BulkApprovalDetails.RecordStatus).
    /// </summary>
    public enum BulkApprovalDetailsStatus
    {
        /// <summary>
        /// Starts at 1; a zero RecordStatus matches no status.
        /// </summary>
        Saving = 1,
        Error = 2,
        Saved = 3
    }
}
