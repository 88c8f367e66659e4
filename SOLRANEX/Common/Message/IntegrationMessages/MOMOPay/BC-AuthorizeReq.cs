/*
 * The lowercase snake_case property names become the JSON keys exactly as written.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class BC_AuthorizeReq : SharedReq
    {
        public string login_hint { get; set; }
        public string scope { get; set; }
        public string access_type { get; set; }
    }
}
