namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Base of the PWMS answers.
    /// </summary>
    public class PWMSIntegrationResponseBase
    {
        /// <summary>
        /// Defaults to false, so an answer that omits this field reads as a failure.
        /// </summary>
        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
