namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// The bank notification host's answer (ResponseCode "0": sent).
    /// </summary>
    public class SendBankNotificationRes : ExternalResponseBase
    {
        /// <summary>
        /// Stays null unless set; check it before reading ResponseCode.
        /// </summary>
        public BankNotificationResponse Response { get; set; }
    }
}
