namespace Common.Constants
{
    /// <summary>
    /// Status of one refund of a bulk refund file (2 is "Not Sent").
    /// </summary>
    public enum BulkRefundDetailesStatusEnum
    {
        Sending = 1,
        Sent = 3,
        Error = 4
    }
}
