namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer to a Finalization request.
    /// </summary>
    public class FinalizationRes
    {
        /// <summary>
        /// Finalization's answer comes under the shared Transaction key.
        /// </summary>
        public EPGTransaction Transaction { get; set; }
    }
}
