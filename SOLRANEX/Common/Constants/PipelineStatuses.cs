namespace Common.Constants
{
    /// <summary>
    /// Status of an approval pipeline (ApprovalPipeline.Status), as read by the fetch operation; the values of PipelineStatus.
    /// </summary>
    public enum PipelineStatuses
    {
        /// <summary>
        /// Each member copies PipelineStatus, so the two enums always hold the same numbers.
        /// </summary>
        UnChecked = (int)PipelineStatus.UnChecked,
        Approved = (int)PipelineStatus.Approved,
        Rejected = (int)PipelineStatus.Rejected,
        Canceled = (int)PipelineStatus.Canceled,
        Error = (int)PipelineStatus.Error
    }
}
