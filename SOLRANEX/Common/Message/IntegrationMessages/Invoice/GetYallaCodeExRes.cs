namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// The payment code of a payment order.
    /// </summary>
    public class GetYallaCodeExRes : InvoiceCloudResponseBase
    {
        /// <summary>
        /// The code is text, so its leading zeros survive.
        /// </summary>
        public string YallaCode { get; set; }
    }
}
