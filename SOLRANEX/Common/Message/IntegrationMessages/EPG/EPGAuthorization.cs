namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Authorization of a card: keyed card data (web) or the chip data (POS EMV).
    /// </summary>
    public class EPGAuthorization : EPGCredentials
    {
        public string CardNumber { get; set; }
        public string AccountNumber { get; set; }
        public string ExpiryMonth { get; set; }
        public string ExpiryYear { get; set; }
        public string VerifyCode { get; set; }
        public string TransactionHint { get; set; }
        public string OrderID { get; set; }
        public string OrderName { get; set; }
        /// <summary>
        /// Amount is a string, so the caller sets its format; this class checks no number.
        /// </summary>
        public string Amount { get; set; }
        public string Currency { get; set; }
        public string Channel { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Set for a chip read at a POS. A keyed web payment leaves it unset and fills the card
        /// number, expiry and code.
        /// </summary>
        public EMVRequest EMVRequest { get; set; }
    }
}
