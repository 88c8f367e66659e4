/*
 * Asks for an order's status by id. The reply gives a paid flag, the status as both text and code,
 * the transaction reference and its source, the order key, the currency as an int and the merchant
 * reference.
 */
using Common.Constants;
namespace INVCHost.Messages
{
    public class OrderStatusInqReq : ServiceBaseRequest
    {
        public long OrderId { get; set; }
    }

    public class OrderStatusInqRes : ServiceBaseResponse
    {
        public bool IsPaid { get; set; }
        public string OrderStatus { get; set; }
        public int OrderStatusCode { get; set; }
        public string TransactionRefNo { get; set; }
        public string BraroNiaTxnSource { get; set; }
        public string OrderKey { get; set; }
        public int OrderCurrency { get; set; }
        public string MerchantReference { get; set; }
    }
}
