namespace Common.Constants
{
    /// <summary>
    /// Status of a bulk dispute file (BulkDisputeMaster.Status): validated (wholly, partly or not at all), then its rows'
    /// debit and credit transactions made (sent), with or without errors.
    /// </summary>
    public enum BulkDisputeMasterStatus
    {
        /// <summary>
        /// Numbers follow the file's course: 1–2 before validation, 3–5 its outcome, and 6–8 after
        /// sending.
        /// </summary>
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
