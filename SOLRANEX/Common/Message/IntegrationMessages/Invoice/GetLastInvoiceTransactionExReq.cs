namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for the last invoice payment made on a terminal.
    /// </summary>
    public class GetLastInvoiceTransactionExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// Both ids are numeric here, while FetchInvoiceExReq sends them as strings.
        /// </summary>
        public long MerchantId { get; set; }
        public long TerminalId { get; set; }
        public bool IncludeAll { get; set; }
    }
}
