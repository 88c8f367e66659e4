namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Common part of CyberSource's answers: id, status, merchant reference and error.
    /// </summary>
    public class CyberSourcePaymentRes
    {
        /// <summary>
        /// Not derived from CyberSourceRequestBase, so it has no JSON ToString; answers are parsed
        /// into it, not sent.
        /// </summary>
        public string id { get; set; }
        public string status { get; set; }
        public string submitTimeUtc { get; set; }
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public ErrorInformation errorInformation { get; set; }
    }
}
