namespace Common.Message.IntegrationMessages.MOMOPay
{
    /// <summary>
    /// Body of a MoMo API refund (POST refund): the amount given back for the request-to-pay referenceIdToRefund.
    /// </summary>
    public class RefundReq : SharedReq
    {
        /// <summary>
        /// Amount and currency are text, sent exactly as set.
        /// </summary>
        public string amount { get; set; }
        public string currency { get; set; }
        public string externalId { get; set; }
        public string payerMessage { get; set; }
        public string payeeNote { get; set; }
        public string referenceIdToRefund { get; set; }
    }
}
