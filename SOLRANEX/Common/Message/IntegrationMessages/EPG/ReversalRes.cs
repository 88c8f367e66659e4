namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer to a Reversal request.
    /// </summary>
    public class ReversalRes
    {
        /// <summary>
        /// Reversal's answer comes under the shared Transaction key.
        /// </summary>
        public EPGTransaction Transaction { get; set; }
    }
}
