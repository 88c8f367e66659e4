namespace Common.Constants
{
    /// <summary>
    /// Status of a queued bulk action (BulkActions.StatusId); the values of BulkActionStatus.
    /// </summary>
    public enum BulkActionsStatusEnum
    {
        /// <summary>
        /// Mirrors BulkActionStatus value for value, so a cast between the two keeps the meaning.
        /// </summary>
        Pending = (int)BulkActionStatus.Pending,
        Successed = (int)BulkActionStatus.Successed,
        SuccessWithErrors = (int)BulkActionStatus.SuccessWithErrors,
        Failed = (int)BulkActionStatus.Failed,
        ErrorInSave = (int)BulkActionStatus.ErrorInSave
    }
}
