namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// Result part of the bank notification host's answer.
    /// </summary>
    public class BankNotificationResponse
    {
        /// <summary>
        /// Kept as a string, so codes compare as text, not as numbers.
        /// </summary>
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
    }
}
