namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The card (or wallet token) paid with.
    /// </summary>
    public class PaymentInformation
    {
        /// <summary>
        /// Whichever of card and tokenizedCard is left null is omitted from the JSON.
        /// </summary>
        public Card card { get; set; }
        public TokenizedCard tokenizedCard { get; set; }
        public string initiationChannel { get; set; }
    }
}
