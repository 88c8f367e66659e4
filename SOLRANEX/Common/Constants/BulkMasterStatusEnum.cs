namespace Common.Constants
{
    /// <summary>
    /// Status of a bulk approval file (BulkApprovalMaster.Status) as the bulk save sets it; the values of BulkApprovalMasterStatus.
    /// </summary>
    public enum BulkMasterStatusEnum
    {
        /// <summary>
        /// AbortingBulkMaster carries Saving's number (2). AwaitingResult (1), Stopped (3) and
        /// StoppedWithErrors (4) have no member here.
        /// </summary>
        AbortingBulkMaster = (int)BulkApprovalMasterStatus.Saving,
        SuccessBulkMaster = (int)BulkApprovalMasterStatus.Success,
        SuccessWithErrorsBulkMaster = (int)BulkApprovalMasterStatus.SuccessWithErrors,
        ErrorBulkMaster = (int)BulkApprovalMasterStatus.Error,
        ErrorInSaveBulkMaster = (int)BulkApprovalMasterStatus.ErrorInSave,
        ReSaveBulkMaster = (int)BulkApprovalMasterStatus.ReSave
    }
}
