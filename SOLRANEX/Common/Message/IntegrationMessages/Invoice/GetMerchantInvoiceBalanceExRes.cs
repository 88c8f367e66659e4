namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A merchant's balance, credit limit left and credit due, and their text.
    /// </summary>
    public class GetMerchantInvoiceBalanceExRes : InvoiceCloudResponseBase
    {
        /// <summary>
        /// DisplayData already gives the amounts below as text.
        /// </summary>
        public string DisplayData { get; set; }
        public decimal AvailableBalance { get; set; }
        /// <summary>
        /// The spelling is the field's name as sent, so keep it as written.
        /// </summary>
        public decimal AvaliableCreditLimit { get; set; }
        public decimal CreditDue { get; set; }
    }
}
