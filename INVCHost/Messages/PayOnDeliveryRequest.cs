/*
 * Request carrying a string order id with the payer's name and address, a notification value and a
 * preferred date. The response adds nothing to the base response.
 */
namespace INVCHost.Messages
{
    public class PayOnDeliveryRequest : ServiceBaseRequest
    {
        public string OrderId { get; set; }
        public string NotificationValue { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string PreferredDate { get; set; }
    }
    public class PayOnDeliveryResponse : ServiceBaseResponse
    {
    }
}
