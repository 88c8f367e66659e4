namespace SOLRANEX.HostsCommunicatorEngine.IPGAPIWebReference
{
    /// <summary>
    /// First Data IPG API (SOAP) answer to an order: the IPG transaction id and the processor's approval and response codes.
    /// </summary>
    public class IPGApiOrderResponse
    {
        public long IpgTransactionId { get; set; }

        public string OrderId { get; set; }

        public string ApprovalCode { get; set; }

        public string ProcessorApprovalCode { get; set; }

        public string ProcessorResponseCode { get; set; }

        public string ProcessorResponseMessage { get; set; }

        public string TransactionResult { get; set; }

        public string ErrorMessage { get; set; }
    }
}
