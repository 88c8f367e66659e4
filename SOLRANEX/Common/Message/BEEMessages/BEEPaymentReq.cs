using Common.Message.IntegrationMessages;

namespace Common.Message.BEEMessages
{
    /// <summary>
    /// A bill payment sent to the BEE server: the Cube's order number of it, the biller service and its customer
    /// reference, the amount and the card that pays.
    /// </summary>
    public class BEEPaymentReq : ExternalRequestBase
    {
        /// <summary>
        /// A long, unlike the string BEETransactionNo that the server returns.
        /// </summary>
        public long TransactionNo { get; set; }
        public string ProcessingCode { get; set; }
        public string Service { get; set; }
        public string CustomerReference { get; set; }
        /// <summary>
        /// Amount and Currency are strings, passed as text to the BEE server.
        /// </summary>
        public string Amount { get; set; }
        public string Currency { get; set; }
        public string PAN { get; set; }
        public string Track2Data { get; set; }
        public string PinBlock { get; set; }
        public string TerminalId { get; set; }
        public string MerchantId { get; set; }
        public string SystemTraceNr { get; set; }
    }
}
