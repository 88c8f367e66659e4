namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// The bank notification host's request: a header with the transaction code and a body with the values.
    /// </summary>
    public class SendBankNotificationReq : ExternalRequestBase
    {
        /// <summary>
        /// Both parts stay null unless set; neither one has a default.
        /// </summary>
        public Header Header { get; set; }
        public Body Body { get; set; }
    }
}
