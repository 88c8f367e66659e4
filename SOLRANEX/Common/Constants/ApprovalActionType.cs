namespace Common.Constants
{
    /// <summary>
    /// The action a bulk approval takes on its pipelines (BulkApprovalMaster.ActionTypeId); the same values as PipelineStatus.
    /// </summary>
    public enum ApprovalActionType
    {
        /// <summary>
        /// Numbers match PipelineStatus, so a cast between the two keeps 1, 2 and 3.
        /// </summary>
        Approval = 1,
        Rejection = 2,
        WaitingMPPApproval = 3
    }
}
