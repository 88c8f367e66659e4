namespace Common.Constants
{
    /// <summary>
    /// Status of a bulk merchant file (BulkMerchantMaster.Status): the values of BulkApprovalMasterStatus that SaveBulkMerchant
    /// sets (a valid file awaits its save, then is processed), then uploading and invalid after them.
    /// </summary>
    public enum BulkMerchantMasterStatusEnum
    {
        Valid = BulkApprovalMasterStatus.AwaitingResult,
        Processing = BulkApprovalMasterStatus.Saving,
        ExcecutionStop = BulkApprovalMasterStatus.Stopped,
        Saved = BulkApprovalMasterStatus.Success,
        SavedWithError = BulkApprovalMasterStatus.SuccessWithErrors,
        Error = BulkApprovalMasterStatus.Error,
        /// <summary>
        /// Uploading and Invalid take 10 and 11, past BulkApprovalMasterStatus's 1–9, so they never
        /// match a status cast from it.
        /// </summary>
        Uploading = 10,
        Invalid = 11
    }
}
