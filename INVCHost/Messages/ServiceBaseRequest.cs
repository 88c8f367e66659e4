/*
 * Fields shared by every derived request type: an hmac, a transaction timestamp and a client id.
 */
namespace INVCHost.Messages
{
    public class ServiceBaseRequest
    {
        public string hmac { get; set; }
        public string TxnDateTime { get; set; }
        public string ClientId { get; set; }
    }
}
