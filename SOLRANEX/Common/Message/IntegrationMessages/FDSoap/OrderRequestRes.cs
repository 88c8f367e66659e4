namespace Common.Message.IntegrationMessages.FDSoap
{
    /// <summary>
    /// First Data IPG (SOAP) answer to an order request: the IPG API response object (IPGApiOrderResponse).
    /// </summary>
    public class OrderRequestRes : ExternalResponseBase
    {
        /// <summary>
        /// This is typed object, so callers must cast it to the IPG response type before use.
        /// </summary>
        public object Response { get; set; }
    }
}
