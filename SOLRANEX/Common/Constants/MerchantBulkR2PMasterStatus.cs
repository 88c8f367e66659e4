/*
 * Takes each state of a bulk request-to-pay file from BulkRefundStatusEnum, so the two enums stay
 * numerically equal and a value converts between them by a plain cast.
 */
namespace Common.Constants
{
    /// <summary>
    /// Status of a bulk request-to-pay file (BulkR2PMaster.Status); numbered as BulkRefundStatusEnum.
    /// </summary>
    public enum MerchantBulkR2PMasterStatus
    {
        Uploading = BulkRefundStatusEnum.Uploding,
        Valid = BulkRefundStatusEnum.Valid,
        Invalid = BulkRefundStatusEnum.Invalid,
        PartialValid = BulkRefundStatusEnum.PartialValid,
        Processing = BulkRefundStatusEnum.Processing,
        Sent = BulkRefundStatusEnum.Sent,
        SentWithError = BulkRefundStatusEnum.Sent_With_Error,
        Error = BulkRefundStatusEnum.Error,
        StopSend = BulkRefundStatusEnum.ExecutionStoped
    }
}
