namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The customer's device: IP address and fingerprint session.
    /// </summary>
    public class DeviceInformation
    {
        /// <summary>
        /// Strings left null are dropped from the request JSON.
        /// </summary>
        public string ipAddress { get; set; }
        public string fingerprintSessionId { get; set; }
    }
}
