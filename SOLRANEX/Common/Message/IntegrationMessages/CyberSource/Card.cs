/*
 * Card fields serialized by name into CyberSource JSON; all are strings, so the expiry month and
 * year keep any leading zeros.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Card data.
    /// </summary>
    public class Card
    {
        public string number { get; set; }
        public string expirationMonth { get; set; }
        public string expirationYear { get; set; }
        public string securityCode { get; set; }
        public string type { get; set; }
    }
}
