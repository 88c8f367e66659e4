namespace Common.Constants
{
    /// <summary>
    /// Status of one refund of a bulk refund file: a row that failed validation is NotValid (1, as the portal's validation
    /// report reads it), a valid one is NotSent until its refund is sent or fails.
    /// </summary>
    public enum BulkRefundDetailesStatusEnum
    {
        NotValid = 1,
        NotSent = 2,
        Sent = 3,
        Error = 4,
        /// <summary>
        /// Sending is 5, numbered after Error, although a refund is sending before it is sent.
        /// </summary>
        Sending = 5
    }
}
