namespace Common.Constants
{
    /// <summary>
    /// Status of one refund of a bulk refund file.
    /// </summary>
    public enum BulkRefundDetailesStatusEnum
    {
        Sending = 1,
        NotSent = 2,
        Sent = 3,
        Error = 4
    }
}
