namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>A card paid from a device's wallet: the wallet's payment token as the wallet gave it (the gateway decrypts it).</summary>
    public class DevicePayment
    {
        /// <summary>
        /// Held as one string; nothing here parses or changes it.
        /// </summary>
        public string paymentToken { get; set; }
    }
}
