namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer to a Refund request.
    /// </summary>
    public class RefundRes
    {
        /// <summary>
        /// Refund's answer comes under the shared Transaction key.
        /// </summary>
        public EPGTransaction Transaction { get; set; }
    }
}
