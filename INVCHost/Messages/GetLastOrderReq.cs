/*
 * Request keyed only by a terminal id. The reply describes one order by merchant, biller
 * reference, payer, amount, currency, time, payment method and order id. Currency and payment
 * method come back as plain ints and the time as a string, not as enums or a DateTime.
 */
using Common.Constants;
namespace INVCHost.Messages
{
    public class GetLastOrderReq : ServiceBaseRequest
    {
        public long TerminalId { get; set; }
    }

    public class GetLastOrderRes : ServiceBaseResponse
    {
        public long TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        public string BillerRefNumber { get; set; }
        public string PayerName { get; set; }
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        public string TxnDateTime { get; set; }
        public int PaymentMethod { get; set; }
        public long OrderId { get; set; }

    }
}
