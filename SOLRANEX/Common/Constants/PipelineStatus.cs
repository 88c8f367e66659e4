namespace Common.Constants
{
    /// <summary>
    /// Status of an approval pipeline (ApprovalPipeline.Status). A pipeline is open to the checker while UnChecked or Error
    /// (Error is also the state of the pipelines a bulk approval is saving).
    /// </summary>
    public enum PipelineStatus
    {
        /// <summary>
        /// UnChecked is 0, so an unset status reads as UnChecked.
        /// </summary>
        UnChecked = 0,
        Approved = 1,
        Rejected = 2,
        Canceled = 3,
        Error = 4
    }
}
