/*
 * Request for an order reminder, naming the order by key, with the terminal, the merchant and two
 * channel flags. The response has no fields of its own.
 */
namespace INVCHost.Messages
{
    public class SendOrderReminderReq : ServiceBaseRequest
    {
        public long TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        public bool IsTahweel { get; set; }
        public bool IsmVisa { get; set; }
        public string OrderKey { get; set; }
    }

    public class SendOrderReminderRes : ServiceBaseResponse
    {
    }
}
