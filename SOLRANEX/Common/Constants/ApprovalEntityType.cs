namespace Common.Constants
{
    /// <summary>
    /// The pipeline action counted against a bank's daily approval limit.
    /// </summary>
    public enum ApprovalEntityType
    {
        /// <summary>
        /// Takes PipelineActions.Edit's number, so only that action's value compares equal to it.
        /// </summary>
        CreateEditDeleteMerchant = (int)PipelineActions.Edit
    }
}
