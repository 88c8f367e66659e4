using Common.Constants;

namespace Portal.Models.TransactionModel
{
    /// <summary>
    /// Status of an uploaded bulk dispute file (BulkDisputeMaster.Status): the values of BulkDisputeMasterStatus.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Each member takes its number from BulkDisputeMasterStatus, so a cast between the two
        /// keeps the meaning.
        /// </summary>
        Uploading = BulkDisputeMasterStatus.Uploading,
        Processing = BulkDisputeMasterStatus.Processing,
        Validated = BulkDisputeMasterStatus.Validated,
        PartialValidation = BulkDisputeMasterStatus.PartialValidation,
        Invalid = BulkDisputeMasterStatus.Invalid,
        SentToApproval = BulkDisputeMasterStatus.SentToApproval,
        SentToApprovalwithError = BulkDisputeMasterStatus.SentToApprovalwithError,
        Error = BulkDisputeMasterStatus.Error
    }
}
