namespace Common.Message.IntegrationMessages.Samsung
{
    /// <summary>
    /// Samsung Pay web checkout: create a transaction (the page calls back the callback URL).
    /// </summary>
    public class CreateTransactionReq : ExternalRequestBase
    {
        /// <summary>
        /// A plain string; this type does not validate the callback URL.
        /// </summary>
        public string callback { get; set; }
        public PaymentDetails paymentDetails { get; set; }
    }
}
