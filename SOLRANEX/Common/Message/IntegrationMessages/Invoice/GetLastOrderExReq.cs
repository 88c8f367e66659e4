namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for a terminal's last open payment order.
    /// </summary>
    public class GetLastOrderExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// The terminal alone selects the order.
        /// </summary>
        public long TerminalId { get; set; }
    }
}
