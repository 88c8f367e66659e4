namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for a merchant's invoice balance.
    /// </summary>
    public class GetMerchantInvoiceBalanceExReq : InvoiceCloudRequestBase
    {
        /// <summary>
        /// The ids are numeric, as in GetLastInvoiceTransactionExReq.
        /// </summary>
        public long MerchantId { get; set; }
        public long TerminalId { get; set; }
    }
}
