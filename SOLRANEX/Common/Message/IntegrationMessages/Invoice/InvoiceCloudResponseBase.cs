namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Base of the invoice host's answers: whether the service succeeded, its message and the ticket of a logged error.
    /// </summary>
    public class InvoiceCloudResponseBase
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// This is a long, so an answer without a ticket reads as 0.
        /// </summary>
        public long ErrorTicket { get; set; }
    }
}
