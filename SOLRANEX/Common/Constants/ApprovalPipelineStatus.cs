namespace Common.Constants
{
    /// <summary>
    /// Status of an approval pipeline (ApprovalPipeline.Status) as searched and bulk-approved; the values of PipelineStatus.
    /// Saving marks the pipelines of a bulk approval being saved: still open to the checker.
    /// </summary>
    public enum ApprovalPipelineStatus
    {
        Waiting = (int)PipelineStatus.UnChecked,
        Approved = (int)PipelineStatus.Approved,
        Rejected = (int)PipelineStatus.Rejected,
        Canceled = (int)PipelineStatus.Canceled,
        /// <summary>
        /// Saving reuses PipelineStatus.Error's number, so a pipeline in Error status reads as
        /// Saving here.
        /// </summary>
        Saving = (int)PipelineStatus.Error
    }
}
