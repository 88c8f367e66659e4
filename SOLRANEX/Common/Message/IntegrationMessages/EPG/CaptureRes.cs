namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// EPG's answer to a Capture request.
    /// </summary>
    public class CaptureRes
    {
        /// <summary>
        /// Capture's answer comes under the same Transaction key.
        /// </summary>
        public EPGTransaction Transaction { get; set; }
    }
}
