using Common.Constants;

namespace CTMS.Constants
{
    /// <summary>
    /// Status of a bulk terminal file as the portal lists it; the values of the bulk file statuses the bulk terminal
    /// validation and save set (BulkApprovalMasterStatus).
    /// </summary>
    public enum BulkTerminalStatus
    {
        /// <summary>
        /// Each member takes its number from BulkApprovalMasterStatus, so a cast between the two
        /// keeps the meaning. StoppedWithErrors (4) has no name here.
        /// </summary>
        Valid = BulkApprovalMasterStatus.AwaitingResult,
        Processing = BulkApprovalMasterStatus.Saving,
        ExecutionStopped = BulkApprovalMasterStatus.Stopped,
        Saved = BulkApprovalMasterStatus.Success,
        SaveWithError = BulkApprovalMasterStatus.SuccessWithErrors,
        Invalid = BulkApprovalMasterStatus.Error,
        Faild = BulkApprovalMasterStatus.ErrorInSave,
        InQueued = BulkApprovalMasterStatus.ReSave
    }
}
