namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// A notification (SMS) to send through the bank's notification host: the transaction and merchant data the
    /// bank's template is filled with; handed to the bank-notification adapter as its AdditionalData.
    /// </summary>
    public class SharedReq : ExternalRequestBase
    {
        /// <summary>
        /// Every field is a string, amounts and date-times included, so the caller formats them
        /// before the template is filled.
        /// </summary>
        public string TranCode { get; set; }
        public string AccessKey { get; set; }
        public string SrcAccount { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// HostRefId is a string here, though the host messages carry it as an int.
        /// </summary>
        public string HostRefId { get; set; }
        public string Action { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string TerminalId { get; set; }
        public string TransactionAmount { get; set; }
        public string TransactionId { get; set; }
        public string TransactionDateTime { get; set; }
        public string ExternalReceiptNo { get; set; }
        public string CardHolderName { get; set; }
        public string MaskCard { get; set; }
        public string PayLinkUrl { get; set; }
        public string PayerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string MerchantMessage { get; set; }
        public string GeneratedOTP { get; set; }
        public string SupportTicketMessage { get; set; }
    }
}
