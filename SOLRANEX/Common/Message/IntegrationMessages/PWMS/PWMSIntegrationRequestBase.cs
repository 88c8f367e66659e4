namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Base of the requests the Cube sends to the PWMS (tahweel wallet) service: the Cube channel and the secure hash made with the channel secret key.
    /// </summary>
    public class PWMSIntegrationRequestBase
    {
        public int ChannelId { get; set; }

        /// <summary>
        /// Made with the secret key of the channel in ChannelId, so the two must match.
        /// </summary>
        public string SecureHash { get; set; }
    }
}
