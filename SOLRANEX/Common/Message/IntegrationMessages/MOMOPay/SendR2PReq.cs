namespace Common.Message.IntegrationMessages.MOMOPay
{
    /// <summary>
    /// MTN MoMo: request to pay (the payer approves the debit of his wallet).
    /// </summary>
    public class SendR2PReq : SharedReq
    {
        /// <summary>
        /// Amount is text, so formatting is the caller's; nothing here rounds it.
        /// </summary>
        public string amount { get; set; }
        public string currency { get; set; }
        public string externalId { get; set; }
        public Payer payer { get; set; }
        public string payerMessage { get; set; }
        public string payeeNote { get; set; }
    }
}
