namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// Gateway and acquirer outcome of an MPGS operation.
    /// </summary>
    public class MPGSResResponse
    {
        /// <summary>
        /// Gateway and acquirer codes are text; nothing here maps them to an outcome.
        /// </summary>
        public string gatewayCode { get; set; }
        public string gatewayRecommendation { get; set; }
        public string acquirerCode { get; set; }
        public string acquirerMessage { get; set; }
    }
}
