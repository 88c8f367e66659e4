namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// The invoice host's reference of the payment, the text to print and the SMS receipt to send.
    /// </summary>
    public class NotifyInvoiceExRes : InvoiceCloudResponseBase
    {
        /// <summary>
        /// All fields are text and stay null until set; nothing here checks or formats them.
        /// </summary>
        public string ReferenceNumber { get; set; }
        public string ExtraInformation { get; set; }
        public string InvoiceNumber { get; set; }
        public string DisplayData { get; set; }
        public string SMSReceipt { get; set; }
    }
}
