namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Why CyberSource declined or failed a request.
    /// </summary>
    public class ErrorInformation
    {
        /// <summary>
        /// Read this only when errorInformation itself is not null.
        /// </summary>
        public string reason { get; set; }
        public string message { get; set; }
    }
}
