/*
 * Looks up an order by its numeric id. The reply returns that id together with its string
 * OrderKey.
 */
namespace INVCHost.Messages
{
    public class GetOrderReq : ServiceBaseRequest
    {
        public long OrderId { get; set; }
    }

    public class GetOrderRes : ServiceBaseResponse
    {
        public string OrderKey { get; set; }
        public long OrderId { get; set; }
    }
}
