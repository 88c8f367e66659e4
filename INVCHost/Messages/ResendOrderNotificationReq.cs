/*
 * Request to send an order's notification again, identified by the order key. It carries the
 * notification id and value, message text, the merchant name, two channel flags and two link URLs.
 * The reply has the same fields as InitiateOrderRes: order id, reference id, URL, ISOQR and
 * maximum payments.
 */
namespace INVCHost.Messages
{
    public class ResendOrderNotificationReq : ServiceBaseRequest
    {
        public long TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        /// <summary>
        /// An int here, where InitiateOrderReq uses the NotificationMethod enum.
        /// </summary>
        public int NotificationId { get; set; }
        public string NotificationValue { get; set; }
        public string Message { get; set; }
        public string OrderKey { get; set; }
        public string MerchantName { get; set; }
        public bool isTahweel { get; set; }
        public bool ismVisa { get; set; }
        public string MerchantPayLinkUrl { get; set; }
        public string BankURL { get; set; }
    }

    public class ResendOrderNotificationRes : ServiceBaseResponse
    {
        public long OrderId { get; set; }
        public string OrderRefId { get; set; }
        public string OrderURL { get; set; }
        public string ISOQR { get; set; }
        public int MaxNumberOfPayment { get; set; }
    }
}
