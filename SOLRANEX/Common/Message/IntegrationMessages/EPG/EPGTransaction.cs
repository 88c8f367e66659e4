/*
 * The transaction part of EPG's answers: AuthorizationRes, CaptureRes, FinalizationRes,
 * QueryTransactionRes, RefundRes and ReversalRes each hold one in Transaction.
 */
namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// The transaction part of an EPG answer.
    /// </summary>
    public class EPGTransaction
    {
        public string TransactionID { get; set; }
        /// <summary>
        /// The response fields and Amount are strings as EPG sends them, not parsed numbers.
        /// </summary>
        public string ResponseCode { get; set; }
        public string ResponseClass { get; set; }
        public string ResponseDescription { get; set; }
        public string ResponseClassDescription { get; set; }
        public string ApprovalCode { get; set; }
        public string CardNumber { get; set; }
        public string Amount { get; set; }
        public string OrderID { get; set; }
        public string PaymentPortal { get; set; }
        public string PaymentPage { get; set; }
    }
}
