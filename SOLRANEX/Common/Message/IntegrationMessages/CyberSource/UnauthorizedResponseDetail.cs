namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Detail of CyberSource's 401 answer.
    /// </summary>
    public class UnauthorizedResponseDetail
    {
        /// <summary>
        /// rmsg is the field's name as sent, so keep it as written.
        /// </summary>
        public string rmsg { get; set; }
    }
}
