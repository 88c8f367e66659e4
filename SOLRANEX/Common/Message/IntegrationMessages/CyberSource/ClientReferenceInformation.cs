namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The merchant's reference of a CyberSource request (code), the terminal's transaction id and the partner.
    /// </summary>
    public class ClientReferenceInformation
    {
        /// <summary>
        /// The same type is read back in CyberSourcePaymentRes, so it is used in both directions.
        /// </summary>
        public string code { get; set; }
        public string transactionId { get; set; }
        public Partner partner { get; set; }
    }
}
