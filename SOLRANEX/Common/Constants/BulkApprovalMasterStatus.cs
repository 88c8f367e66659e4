namespace Common.Constants
{
    /// <summary>
    /// Status of a bulk approval file (BulkApprovalMaster.Status).
    /// </summary>
    public enum BulkApprovalMasterStatus
    {
        /// <summary>
        /// BulkMerchantMasterStatusEnum continues at 10 and 11, so a new value here at 10 would
        /// collide.
        /// </summary>
        AwaitingResult = 1,
        Saving = 2,
        Stopped = 3,
        StoppedWithErrors = 4,
        Success = 5,
        SuccessWithErrors = 6,
        Error = 7,
        ErrorInSave = 8,
        ReSave = 9
    }
}
