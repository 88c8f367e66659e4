namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Searches the invoice payments made on a terminal, a page at a time.
    /// </summary>
    public class InvoicePaymentsSearchExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// Dates travel as text; nothing here parses or checks their format or order.
        /// </summary>
        public long MerchantId { get; set; }
        public long TerminalId { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Both default to 0 when left unset.
        /// </summary>
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
