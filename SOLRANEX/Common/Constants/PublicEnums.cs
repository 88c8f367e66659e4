namespace Common.Constants
{
    /// <summary>
    /// Enums the portal's bulk screens share.
    /// </summary>
    public static class PublicEnums
    {
        /// <summary>Status of one row of a bulk merchant file (BulkMerchantDetails.RecordStatus); the values of BulkApprovalDetailsStatus.</summary>
        public enum BulkMerchantDetailsStatusEnum
        {
            Saving = BulkApprovalDetailsStatus.Saving,
            /// <summary>
            /// NotSaved maps to Error of BulkApprovalDetailsStatus, not to a status named NotSaved.
            /// </summary>
            NotSaved = BulkApprovalDetailsStatus.Error,
            Saved = BulkApprovalDetailsStatus.Saved
        }
    }
}
