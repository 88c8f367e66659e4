/*
 * Holds CyberSource's 502 body as plain strings: when it was submitted, and its status, reason and
 * message.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource's 502 answer.
    /// </summary>
    public class UnexpectedSystemErrorOrSystemTimeoutResponse
    {
        public string submitTimeUtc { get; set; }
        public string status { get; set; }
        public string reason { get; set; }
        public string message { get; set; }
    }
}
