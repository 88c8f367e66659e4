namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// The text of the terminal's last invoice payment.
    /// </summary>
    public class GetLastInvoiceTransactionExRes : InvoiceCloudResponseBase
    {
        /// <summary>
        /// This is ready-made text for display, not split into fields.
        /// </summary>
        public string DisplayData { get; set; }
    }
}
