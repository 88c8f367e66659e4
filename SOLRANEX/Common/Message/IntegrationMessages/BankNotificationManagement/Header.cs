namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// Header of a bank notification request.
    /// </summary>
    public class Header
    {
        /// <summary>
        /// This has the same name and type as SharedReq.TranCode.
        /// </summary>
        public string TranCode { get; set; }
    }
}
