namespace Common.Constants
{
    /// <summary>
    /// What a pending approval-pipeline request does to its entity (ApprovalPipeline.ActionType).
    /// </summary>
    public enum PipelineActions
    {
        Add = 1,
        Edit = 2,
        Delete = 3,
        /// <summary>
        /// 4 and 5 switch a component on or off rather than change it.
        /// </summary>
        ComponentEnable = 4,
        ComponentDisable = 5
    }
}
