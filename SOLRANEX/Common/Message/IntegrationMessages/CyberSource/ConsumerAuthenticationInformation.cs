/*
 * Holds the 3-D Secure fields used by CheckEnrollmentReq and ProcessPaymentReq. All are strings,
 * and CyberSourceRequestBase drops those left null from the JSON, so each call sends only the
 * fields it sets.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// 3-D Secure data of a payment or of a payer-authentication call.
    /// </summary>
    public class ConsumerAuthenticationInformation
    {
        public string veresEnrolled { get; set; }
        public string xid { get; set; }
        public string paresStatus { get; set; }
        public string ucafAuthenticationData { get; set; }
        public string ucafCollectionIndicator { get; set; }
        /// <summary>
        /// eciRaw and eci are separate fields, and each is sent whenever it is set.
        /// </summary>
        public string eciRaw { get; set; }
        public string eci { get; set; }
        public string cavv { get; set; }
        public string cavvAlgorithm { get; set; }
        public string indicator { get; set; }
        /// <summary>
        /// The two version fields, paSpecificationVersion and specificationVersion, are kept apart
        /// and set independently.
        /// </summary>
        public string paSpecificationVersion { get; set; }
        public string specificationVersion { get; set; }
        public string directoryServerTransactionId { get; set; }
        public string transactionMode { get; set; }
        public string referenceId { get; set; }
        public string authenticationTransactionId { get; set; }
        public string signedPares { get; set; }
        public string acsUrl { get; set; }
        public string pareq { get; set; }
    }
}
