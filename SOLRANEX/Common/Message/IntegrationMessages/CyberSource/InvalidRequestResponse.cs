/*
 * Shape of CyberSource's 400 body; unlike CyberSourcePaymentRes it has no id, only status, reason,
 * message and time.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's 400 answer.
    /// </summary>
    public class InvalidRequestResponse
    {
        public string submitTimeUtc { get; set; }
        public string status { get; set; }
        public string reason { get; set; }
        public string message { get; set; }
    }
}
