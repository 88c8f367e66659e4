namespace Portal.Models.TransactionModel
{
    /// <summary>
    /// Status of an uploaded bulk dispute file (BulkDisputeMaster.Status).
    /// </summary>
    public enum Status
    {
        Uploading = 1,
        Processing = 2,
        Validated = 3,
        PartialValidation = 4,
        Invalid = 5,
        SentToApproval = 6,
        SentToApprovalwithError = 7,
        Error = 8
    }
}
