namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// A wallet (Apple Pay, MasterPass) network token.
    /// </summary>
    public class TokenizedCard
    {
        /// <summary>
        /// This is the network token, not the card's own number, and it is sent with its
        /// cryptogram.
        /// </summary>
        public string number { get; set; }
        public string expirationMonth { get; set; }
        public string expirationYear { get; set; }
        public string cryptogram { get; set; }
        public string transactionType { get; set; }
    }
}
