namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// Base of the RENMETEC TouchPoints (loyalty points) requests: the card (encrypted), the request id and the merchant
    /// and sub-merchant as registered at TouchPoints; a Cube operation hands the merchant part to the adapter as AdditionalData.
    /// </summary>
    public class SharedReq : ExternalRequestBase
    {
        /// <summary>
        /// TouchPointsResponse has a requestId too, which lets an answer be matched to its request.
        /// </summary>
        public string requestId { get; set; }
        public string cardNumber { get; set; }
        /// <summary>
        /// The expiry date is plain text, and this type enforces no format.
        /// </summary>
        public string expiryDate { get; set; }
        public string customerName { get; set; }
        public string merchantId { get; set; }
        public string merchantName { get; set; }
        public string subMerchantId { get; set; }
        public string subMerchantName { get; set; }
    }
}
