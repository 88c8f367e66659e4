namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A payment method a biller accepts.
    /// </summary>
    public class PaymentMethodExData
    {
        /// <summary>
        /// Plain data; nothing here ties an Id to its Method text.
        /// </summary>
        public int Id { get; set; }
        public string Method { get; set; }
    }
}
