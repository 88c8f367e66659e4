/*
 * A reversal request whose amount, type and original transaction number travel as strings, beside
 * SharedReq's card and merchant fields.
 */
namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// TouchPoints: reverse a redemption.
    /// </summary>
    public class PaymentReversalReq : SharedReq
    {
        public string transactionAmount { get; set; }
        public string tranType { get; set; }
        public string originalTransactionNumber { get; set; }
    }
}
