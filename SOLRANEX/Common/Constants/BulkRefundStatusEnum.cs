namespace Common.Constants
{
    /// <summary>
    /// Status of a bulk refund file (BulkRefundMaster.Status).
    /// </summary>
    public enum BulkRefundStatusEnum
    {
        /// <summary>
        /// Starts at 1; a zero Status matches no state of the file.
        /// </summary>
        Uploding = 1,
        Valid = 2,
        Invalid = 3,
        PartialValid = 4,
        Processing = 5,
        Sent = 6,
        Sent_With_Error = 7,
        Error = 8,
        ExecutionStoped = 9
    }
}
