/*
 * Carries a POS authorization's chip data to EPG as one string per EMV tag, with the terminal and
 * cardholder verification details nested in ExtraParameters. EPGAuthorization holds it in its
 * EMVRequest property beside the keyed card fields.
 */
namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// The chip (EMV) data of a POS authorization, tag by tag.
    /// </summary>
    public class EMVRequest
    {
        /// <summary>
        /// Every tag value is a string, and nothing here checks its format or length.
        /// </summary>
        public string ApplicationTransactionCounter { get; set; }
        public string CvmResults { get; set; }
        /// <summary>
        /// Terminal mode, cardholder verification method and device details travel in this nested
        /// object instead of as tags.
        /// </summary>
        public ExtraParameters ExtraParameters { get; set; }
        public string AmountOther { get; set; }
        public string IssuerApplicationData { get; set; }
        public string CardSequenceNumber { get; set; }
        public string UnpredictableNumber { get; set; }
        public string TransactionType { get; set; }
        public string ApplicationIdentifier { get; set; }
        public string TransactionDate { get; set; }
        public string TransactionSequenceCounter { get; set; }
        public string CryptogramInformationData { get; set; }
        public string TerminalCapabilities { get; set; }
        public string ApplicationInterchangeProfile { get; set; }
        /// <summary>
        /// Track2 carries card data, as CardNumber does in EPGAuthorization.
        /// </summary>
        public string Track2 { get; set; }
        public string TransactionCurrencyCode { get; set; }
        public string TerminalType { get; set; }
        public string TerminalCountryCode { get; set; }
        public string InterfaceDeviceSerialNumber { get; set; }
        public string TerminalVerificationResult { get; set; }
        public string Cryptogram { get; set; }
        public string TerminalApplicationVersionNumber { get; set; }
    }
}
