/*
 * Request that sends an int order id, a notification value and a payer name, and gets back a
 * YallaCode string.
 */
namespace INVCHost.Messages
{
    public class GetYallaCodeReq : ServiceBaseRequest
    {
        public int OrderId { get; set; }
        public string NotificationValue { get; set; }
        public string PayerName { get; set; }
    }

    public class GetYallaCodeRes : ServiceBaseResponse
    {
        public string YallaCode { get; set; }
    }
}
