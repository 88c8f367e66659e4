namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for the biller of a merchant: its services, fields and payment methods.
    /// </summary>
    public class FetchBillerReq : InvoiceCloudRequestBase
    {
        public string MerchantId { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// This asks for cash-out services; the answer's IsCashOutServices says which set came
        /// back.
        /// </summary>
        public bool GetCashOutServices { get; set; }
    }
}
