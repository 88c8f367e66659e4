namespace Common.Constants
{
    /// <summary>
    /// Status of a settlement approval batch (ApprovalBatch.Status).
    /// </summary>
    public enum ApprovalBatchStatus
    {
        /// <summary>
        /// Waiting is 0, so a batch whose Status was never set reads as Waiting.
        /// </summary>
        Waiting = 0,
        Approved = 1,
        Rejected = 2,
        NotValid = 3
    }
}
